namespace WebServices_Play4TheGAME
{
    public static class Common
    {
        // Common IP link Address for Web Services
        // Game Server IP 
        public static readonly string WEB_SERVER_ADDRESS = "203.0.113.10";
    }
}

namespace WebServices_Play4TheGAME
{
    public static class Common
    {
        // Common IP link Address for Web Services
        // Game Server IP, or host:port from the PLAY4THEGAME_SERVER setting
        public static readonly string WEB_SERVER_ADDRESS = System.Environment.GetEnvironmentVariable("PLAY4THEGAME_SERVER") ?? "203.0.113.10";
    }
}

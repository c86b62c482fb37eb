/*
 * Defines an enumeration with two members, valued 0 and 1 by declaration order.
 */
namespace Play4TheGAME
{
  public enum NotificationType
    {
        NOTIFICATION_TYPE_1,
        NOTIFICATION_TYPE_2,
    }
}

/// <summary>
/// The plain view of the notification layer; while it is the active one, the layers beneath keep
/// their input (GameMenu.AnyViewChanged).
/// </summary>
public class NotificationView : View
{
}

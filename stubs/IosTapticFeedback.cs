// Stand-in for the iOS taptic feedback plugin (namespace IosTapticFeedback): the feedback kinds
// the game passes to its Vibration helper.
namespace IosTapticFeedback
{
    public enum ImpactFeedback { Light, Medium, Heavy }
    public enum NotificationFeedback { Success, Warning, Error }
}

/*
 * Sync state values start at 1, so the default value 0 is not a member.
 */
namespace Norritor.PPM.Mobile.Shared.Models
{
	public enum SyncStatus
    {
        Synced = 1,
        NeedToSync,
        SyncInProgress
    }
}

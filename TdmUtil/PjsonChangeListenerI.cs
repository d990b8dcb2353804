/*
 * Callback contract for objects notified when a Pjson instance changes, receiving that source.
 */
namespace TdmUtil
{
	public interface PjsonChangeListenerI
	{
		void changeCallback(Pjson source);
	}
}

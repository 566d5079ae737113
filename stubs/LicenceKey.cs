// Stand-in for the maker's licence key check, which can't be had: it refuses every key.
// No key is made for it, and nothing passes it.
namespace MqttMonitor
{
	static class LicenceKey
	{
		public static bool IsValid(string userName, string key)
		{
			return false;
		}
	}
}

/*
 * Holds process-wide static settings; every request URL in HttpRequest starts with
 * getServerAddress's base address.
 */
namespace Updater
{
    public class GlobalData
    {
        public static string vsFrom = "windows";
        public static string onlineState = "offline";

        public static string publicKey = null;

        public static string getServerAddress()
        {
			return "https://mp2.example/";
		}
	}
}

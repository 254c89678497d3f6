/*
 * Registers or unregisters a push token and exposes the device id.
 */
using System.Threading.Tasks;

namespace Dalmedor.Tools {
	public interface IFirebaseDeviceRegister {
		Task<bool> RegisterAsync (string token);
		Task<bool> UnregisterAsync ();
		string GetDeviceId();
	}
}

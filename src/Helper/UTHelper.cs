/*
 * Declares an empty class whose only member is a parameterless constructor.
 */
namespace Fulcrum.Utilities.Helper {
	public class UTHelper {
		public UTHelper() {
		}
	}
}

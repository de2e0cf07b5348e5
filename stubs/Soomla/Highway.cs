// Stand-in for the Soomla Highway cloud service: there is no cloud here, so it does nothing.
namespace Soomla.Highway {

	public static class SoomlaHighway {
		public static void Initialize () { }
	}
}

namespace Soomla.Profile { }

namespace Soomla.CrossPromotionKit { }

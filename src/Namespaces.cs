// The game's own namespaces that files import but take nothing from (yet). Declaring each one
// is all that their using lines need.

// AddaGatewayPopup
namespace PelviVex.UI { }

// AddaInfoScreenChallengeTypeConfig
namespace PelviVex.Challenges { }

// APNSController, AppConfigManager (its DwarpalClient comes with the app config work)
namespace PelviVex.Core.Chakravyuh { }

// AddaChallengeStartScreen, AddaChallengeCompleteScreen, AddaGatewayPopup
namespace Duck.Tutorial { }

// AmplitudeManager
namespace BHLog { }

// The game's own namespaces that files import but take nothing from (yet). Declaring each one
// is all that their using lines need.

// AddaGatewayPopup
namespace PelviVex.UI { }

// AddaInfoScreenChallengeTypeConfig
namespace PelviVex.Challenges { }

// AddaChallengeStartScreen, AddaChallengeCompleteScreen, AddaGatewayPopup
namespace Duck.Tutorial { }

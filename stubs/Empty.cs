// Stand-in for namespaces the scripts import and use nothing from (Unity's ads, receipts and networking, DOTween, HUD, FunnyBlox, Photon's chat).
namespace UnityEngine.Monetization { }
namespace UnityEngine.Purchasing.Security { }
namespace UnityEngine.Networking { }
namespace DG.Tweening { }
namespace HUD { }
namespace FunnyBlox { }
namespace Photon { }
namespace Photon.ChatDemo { }

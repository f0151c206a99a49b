// Namespaces that scripts import (`using X;`) though nothing they use lives in them.
namespace SBGameScene { }
namespace Solsavik { }
namespace FSM_GameState { }
namespace SingleUnitProducer { }
namespace PathFinder2D { }
namespace PathFinder2D.Unity { }
namespace PathFinder2D.Core { }

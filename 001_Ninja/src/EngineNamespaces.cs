// The framework namespaces that the scripts name in using directives (they may hold no types).
namespace Engine.Source.Components.Gui { }
namespace Engine.Source.Commons.Components { }
namespace Engine.Source.Commons.Tweeners { }
namespace Engine.Source.Common.Mechanics { }
namespace Engine.Source.Common.Mechanics.Ninja { }
namespace Engine.Source.Common.Addons { }

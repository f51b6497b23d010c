// Stand-in for Silverlight: namespaces the page's files import and use nothing from.
namespace System.Windows.Ink { internal class Unused { } }
namespace System.Windows.Media.Animation { internal class Unused { } }
namespace System.Windows.Browser { internal class Unused { } }
namespace System.Windows.Resources { internal class Unused { } }
namespace System.Net.Browser { internal class Unused { } }

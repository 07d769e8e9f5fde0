// Namespaces that UpdateWindow.xaml.cs and SettingsWindowViewModel.cs import and that hold no type.
namespace zalnomex.DbTransfer.UserInterface.Models { }
namespace zalnomex.DbTransfer.UserInterface.Services { }
namespace zalnomex.DbTransfer.UserInterface.Topology { }
namespace zalnomex.DbTransfer.Models { }

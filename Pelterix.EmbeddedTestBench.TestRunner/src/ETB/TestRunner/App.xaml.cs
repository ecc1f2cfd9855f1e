using System.Windows;

namespace ETB.TestRunner;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}

// Stand-in for MahApps.Metro: MetroWindow is a plain Window here.
using System.Windows;

namespace MahApps.Metro.Controls;

public class MetroWindow : Window
{
}

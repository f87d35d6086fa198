// Stand-in for Fluent.Ribbon's RibbonWindow: a plain WPF window (no ribbon chrome).
using System.Windows;

namespace Fluent
{
    public class RibbonWindow : Window
    {
    }
}

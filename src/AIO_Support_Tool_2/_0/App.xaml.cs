using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Win32;

namespace AIO_Support_Tool_2._0
{
    public partial class App : Application
    {
    }
}

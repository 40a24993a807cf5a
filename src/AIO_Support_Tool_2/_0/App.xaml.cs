using System.Windows;

namespace AIO_Support_Tool_2._0
{
    public partial class App : Application
    {
    }
}

using System.Windows;

namespace SydeNor.Excel.DefinitionGenerator
{
    public partial class App : Application
    {
    }
}

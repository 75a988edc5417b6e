/*
 * Code-behind for a WPF view that only runs InitializeComponent to load its XAML markup; it
 * declares no handlers, fields or logic of its own on top of BaseView.
 */
using System.Windows;
using System.Windows.Controls;

using AppService.VVM;
using ReiBoot.Controls;
using ReiBoot.Helper;
using ReiBoot.Manager;

namespace ReiBoot.View.BackupRestore
{
    /// <summary>
    /// SelectFunctionView.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFunctionView : BaseView
    {
        public SelectFunctionView()
        {
            InitializeComponent();
        }
    }
}

/*
 * Code-behind for a WPF view that only loads its XAML layout through InitializeComponent and adds
 * no logic beyond what BaseView provides.
 */
using System.Windows;
using System.Windows.Controls;

using AppService.VVM;
using ReiBoot.Helper;

namespace ReiBoot.View.BackupRestore
{
    /// <summary>
    /// BackupConnectView.xaml 的交互逻辑
    /// </summary>
    public partial class BackupConnectView : BaseView
    {
        public BackupConnectView()
        {
            InitializeComponent();
        }
    }
}

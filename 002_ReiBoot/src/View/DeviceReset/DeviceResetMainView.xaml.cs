/*
 * Code-behind for a WPF view whose constructor only calls InitializeComponent to build the
 * XAML-defined layout; it adds no event handlers, state or other logic of its own on top of
 * BaseView.
 */
using System.Windows.Controls;
using ReiBoot.Controls;
using AppService.VVM;
using ReiBoot.Manager;
using System.Windows;
using ReiBoot.Helper;
using TS.UI.Controls;
using ReiBoot.ViewModels;
using AppService.Component;
using Microsoft.Win32;
using ReiBoot.Enum;

namespace ReiBoot.View.DeviceReset
{
    /// <summary>
    /// DeviceResetMainView.xaml 的交互逻辑
    /// </summary>
    public partial class DeviceResetMainView : BaseView
    {
        public DeviceResetMainView()
        {
            InitializeComponent();
        }
    }
}

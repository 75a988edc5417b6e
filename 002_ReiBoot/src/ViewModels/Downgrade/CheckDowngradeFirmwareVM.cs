using AppService.Component;
using AppService.VVM;
using Newtonsoft.Json;
using ReiBoot.Enum;
using ReiBoot.Helper;
using ReiBoot.Manager;
using ReiBoot.Models;
using System.Windows;
using TS.Downloader;
using TS.UI.Controls;
using TS.UI.Presentations;

namespace ReiBoot.ViewModels.Downgrade
{
    partial class CheckDowngradeFirmwareVM : ViewModelBase
    {
    }
}

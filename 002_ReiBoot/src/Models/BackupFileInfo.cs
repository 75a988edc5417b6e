using System;
using System.Windows;
using AppService.VVM;

namespace ReiBoot.Models
{
    /// <summary>
    /// 备份文件信息
    /// Based on the property-change base itself (not the page view model base): the record is
    /// written to TS_backups.json, and the page base's View property went into the JSON and
    /// cannot be loaded without WPF (Mono).
    /// </summary>
    public class BackupFileInfo : TS.MvvmLight.BindBase
    {
        private string _model;
        private string _name;
        private string _date;
        private string _path;
        private string _uuid;
        /// <summary>
        /// A double; the unit is not fixed here.
        /// </summary>
        private double _size;

        private bool _isEncrypted;
        private bool _isGetSize;
        private bool _isCustomized;

        /// <summary>
        /// Kept as plain text in memory and raised through PropertyChanged like every other
        /// property.
        /// </summary>
        private string _password;
        private string _version;

        /// <summary>
        /// 机型
        /// </summary>
        public string Model
        {
            get => _model;
            set { _model = value; RaisePropertyChanged("Model"); }
        }

        /// <summary>
        /// 备份文件名称
        /// </summary>
        public string Name
        {
            get => _name;
            set { _name = value; RaisePropertyChanged("Name"); }
        }

        /// <summary>
        /// 备份时间
        /// </summary>
        public string Date
        {
            get => _date;
            set { _date = value; RaisePropertyChanged("Date"); }
        }

        /// <summary>
        /// 备份路径
        /// </summary>
        public string Path
        {
            get => _path;
            set { _path = value; RaisePropertyChanged("Path"); }
        }

        /// <summary>
        /// UUID
        /// </summary>
        public string Uuid
        {
            get => _uuid;
            set { _uuid = value; RaisePropertyChanged("Uuid"); }
        }

        /// <summary>
        /// 备份文件大小
        /// </summary>
        public double Size
        {
            get => _size;
            set { _size = value; RaisePropertyChanged("Size"); }
        }

        /// <summary>
        /// 加密状态
        /// </summary>
        public bool IsEncrypted
        {
            get => _isEncrypted;
            set { _isEncrypted = value; RaisePropertyChanged("IsEncrypted"); }
        }

        /// <summary>
        /// 已经获取到备份文件大小
        /// </summary>
        public bool IsGetSize
        {
            get => _isGetSize;
            set { _isGetSize = value; RaisePropertyChanged("IsGetSize"); }
        }

        /// <summary>
        ///自定义备份
        /// </summary>
        public bool IsCustomized
        {
            get => _isCustomized;
            set { _isCustomized = value; RaisePropertyChanged("IsCustomized"); }
        }

        public string Password
        {
            get => _password;
            set { _password = value; RaisePropertyChanged("Password"); }
        }

        public string Version
        {
            get => _version;
            set { _version = value; RaisePropertyChanged("Version"); }
        }
    }
}

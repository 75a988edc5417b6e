/*
 * Starts the update flow from the host application. It sets the display language, merges the
 * shared WPF assets and recolors their button brush, loads localized strings into application
 * resources, and then either starts a background check or opens the update window directly.
 * CheckUpdateWithAutoCheck subscribes to the ISTSUpdaterManager singleton's check-finished event
 * and shows MainWindow only when the check succeeds and an update is available.
 * CheckUpdateWithMenu opens MainWindow at once, and that window runs its own check. The static
 * fields carry the language, product id and owner between the call and the later callback, so each
 * call overwrites them. Updater.ini beside the executable supplies key=value settings such as
 * ThemeColor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using TSCommon;
using UpdateCom;
using UpdateCom.EnumAndTemplateSelector;
using WPFAssets.Helpers;

namespace UpdateCom.Helpers
{
    public class UpdaterHelper
    {
        /// <summary>
        /// Read by the check callback and passed to MainWindow. SetLanguage always writes this
        /// field together with updateLanguagetype.
        /// </summary>
        private static LanguageType languageType = LanguageType.Chinese;
        private static UpdaterLanguage updateLanguagetype = UpdaterLanguage.Arabic;
        /// <summary>
        /// Owner the update window is attached to. It is disabled while the window is open, and
        /// MainWindow.OnClosed enables it again.
        /// </summary>
        private static Window windowOwner = null;
        private static int productId = 0;
        /// <summary>
        /// 设置显示语言
        /// </summary>
        /// <param name="type"></param>
        private static void SetLanguage(LanguageType type)
        {
            languageType = type;
            // The order here matters: InitResourceDictionary merges Assets.xaml before it recolors
            // the brush it looks up. InitLanguageResource then writes the chosen language's
            // strings over any earlier ones.
            updateLanguagetype = GetUpdaterLanguageFlag(languageType);
            InitResourceDictionary();
            InitLanguageResource(type);
        }

        public static void CheckUpdateWithAutoCheck(LanguageType type,int pid, Window owner = null)
        {
            SetLanguage(type);
            // Both fields are set before InitCheckAutoUpdate because the check callback reads
            // them, possibly after this method has returned.
            productId = pid;
            windowOwner = owner;
            InitCheckAutoUpdate();
        }


        /// <summary>
        /// 手动检查更新
        /// </summary>
        /// <param name="type"></param>
        public static void CheckUpdateWithMenu(LanguageType type, int pid, Window winOwner = null)
        {
            SetLanguage(type);
            productId = pid;
            windowOwner = winOwner;
            // Invoke runs the window creation synchronously on the UI thread, whichever thread
            // calls this method.
            Application.Current.Dispatcher.Invoke(() =>
            {
                MainWindow upDailog = new MainWindow(languageType,pid);
                if (winOwner != null)
                {
                    upDailog.Owner = winOwner;
                    // The owner stops taking focus and mouse input while the update window is
                    // open. MainWindow.OnClosed reverses both settings.
                    winOwner.Focusable = false;
                    winOwner.IsHitTestVisible = false;
                }
                upDailog.Show();
            });
        }
        /// <summary>
        /// 从配置文件里获取数据塞入到字典
        /// </summary>
        internal static Dictionary<string, string> ReadIniData()
        {
            // Reads Updater.ini from the application base directory. A missing file yields an
            // empty dictionary.
            string iniFileFullName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.ini");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            if (File.Exists(iniFileFullName))
            {
                using (FileStream stream = new FileStream(iniFileFullName, FileMode.Open, FileAccess.Read))
                {
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        string lineStr = null;
                        lineStr = reader.ReadLine();
                        // Reading stops at the first empty line or at end of file, so keys after a
                        // blank line are not loaded.
                        while (!String.IsNullOrEmpty(lineStr))
                        {
                            // Lines without '=' are skipped, and the first occurrence of a key
                            // wins. "ProductName=Foo" stores key "ProductName" and value "Foo".
                            // Only the text between the first and second '=' becomes the value, so
                            // "A=b=c" stores "b".
                            if (lineStr.Contains("=") && !dic.ContainsKey(lineStr.Split('=')[0]))
                            {
                                dic.Add(lineStr.Split('=')[0], lineStr.Split('=')[1]);
                            }
                            lineStr = reader.ReadLine();
                        }
                    }
                }
            }

            return dic;
        }
        /// <summary>
        /// 初始化自动检查也流程
        /// </summary>
        private static void InitCheckAutoUpdate()
        {
            ISTSUpdaterManager isTSUpdaterManager = ISTSUpdaterManager.Instance();
            // The handler removes itself after its callback, so each auto-check call adds a
            // subscription that lasts for one result. The product id is sent as its decimal
            // string, for example 42 becomes "42".
            isTSUpdaterManager.CheckFinishedValidEvent += UpdaterHelper_CheckFinishedValidEvent;
            isTSUpdaterManager.CheckUpdate(productId.ToString(),updateLanguagetype);
        }
        /// <summary>
        /// 获取语言标识
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static string GetLangugeFlag(LanguageType type)
        {
            // Maps a language to the flag used in resource names. Chinese gives "zhcn", which
            // selects the embedded UpdateCom.Lan.zhcn.xml. Unlisted languages fall back to "en".
            switch (type)
            {
                case LanguageType.English:
                    return "en";
                case LanguageType.CNTaiWan:
                    return "zhtw";
                case LanguageType.Chinese:
                    return "zhcn";
                case LanguageType.Italian:
                    return "it";
                case LanguageType.Portuguese:
                    return "pt";
                case LanguageType.Japanese:
                    return "ja";
                case LanguageType.Russian:
                    return "ru";
                case LanguageType.French:
                    return "fr";
                case LanguageType.German:
                    return "de";
                case LanguageType.Spanish:
                    return "es";
                case LanguageType.Arabic:
                    return "ar";
                default:
                    return "en";
            }
        }
        /// <summary>
        /// 获取对应的语言
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        internal static UpdaterLanguage GetUpdaterLanguageFlag(LanguageType type)
        {
            // Translates the eleven listed LanguageType values one-to-one into the TSCommon
            // UpdaterLanguage that CheckUpdate takes. Any other value becomes English.
            switch (type)
            {
                case LanguageType.English:
                    return UpdaterLanguage.English;
                case LanguageType.CNTaiWan:
                    return UpdaterLanguage.CNTaiWan;
                case LanguageType.Chinese:
                    return UpdaterLanguage.Chinese;
                case LanguageType.Italian:
                    return UpdaterLanguage.Italian;
                case LanguageType.Portuguese:
                    return UpdaterLanguage.Portuguese;
                case LanguageType.Japanese:
                    return UpdaterLanguage.Japanese;
                case LanguageType.Russian:
                    return UpdaterLanguage.Russian;
                case LanguageType.French:
                    return UpdaterLanguage.French;
                case LanguageType.German:
                    return UpdaterLanguage.German;
                case LanguageType.Spanish:
                    return UpdaterLanguage.Spanish;
                case LanguageType.Arabic:
                    return UpdaterLanguage.Arabic;
                default:
                    return UpdaterLanguage.English;
            }
        }

        /// <summary>
        /// 自动检查更新结果
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void UpdaterHelper_CheckFinishedValidEvent(object sender, CheckFinishedEventArgs args)
        {
            // ErrorCode 0 means the check succeeded. Any other code shows nothing and only
            // unsubscribes.
            if (0 == args.ErrorCode)
            {
                if (ISTSUpdaterManager.Instance().IsCanUpdate())
                {
                    // The window is created through the application dispatcher, so it belongs to
                    // the UI thread whatever thread raises the event.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        MainWindow upDailog = new MainWindow(languageType,productId);
                        // SetCurrentUpdateState only stores the state and applies no template.
                        // MainWindow's Loaded handler sees this non-default state, skips a second
                        // check, and switches to the update-info view.
                        upDailog.SetCurrentUpdateState(UpdateState.CheckDone_HasNew);
                        if (languageType == LanguageType.Arabic)
                        {
                            upDailog.FlowDirection = System.Windows.FlowDirection.RightToLeft;
                        }
                        if (windowOwner != null)
                        {
                            windowOwner.IsHitTestVisible = false;
                            windowOwner.Focusable = false;
                            upDailog.Owner = windowOwner;
                        }
                        upDailog.Show();
                    });
                }
            }
            // This runs for every result, failures included, so the subscription made in
            // InitCheckAutoUpdate is removed after its first callback.
            ISTSUpdaterManager.Instance().CheckFinishedValidEvent -= UpdaterHelper_CheckFinishedValidEvent;
        }


        /// <summary>
        /// 获取语言资源信息
        /// </summary>
        private static void InitLanguageResource(LanguageType type)
        {
            // The resource name follows UpdateCom.Lan.<flag>.xml, for example UpdateCom.Lan.fr.xml
            // for French. A missing resource returns early and leaves the existing strings
            // unchanged.
            Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(string.Format("UpdateCom.Lan.{0}.xml", GetLangugeFlag(type)));
            if (stream == null)
            {
                return;
            }
            XmlReader reader = XmlReader.Create(stream);
            if (reader == null)
            {
                return;
            }
            // Without a running Application there is no resource dictionary to fill, so nothing is
            // read.
            if (Application.Current == null)
            {
                return;
            }
            try
            {
                // Each <item Key="..."> element becomes an application-wide string resource,
                // trimmed. It is added when new and overwritten when present, so switching
                // language replaces earlier values. ReadElementString moves the reader past the
                // element it consumes.
                while (reader.Read())
                {
                    if (XmlNodeType.Element == reader.NodeType)
                    {
                        if (reader.Name.Equals("item"))
                        {
                            string tempKey = reader.GetAttribute("Key");
                            string tempValue = reader.ReadElementString().Trim();
                            // The resource is written on the UI thread. tempKey and tempValue are
                            // declared inside this iteration, so each Invoke captures its own
                            // pair.
                            Application.Current.Dispatcher.Invoke(() =>
                            {
                                if (!Application.Current.Resources.Contains(tempKey))
                                {
                                    Application.Current.Resources.Add(tempKey, tempValue);
                                }
                                else
                                {
                                    Application.Current.Resources[tempKey] = tempValue;
                                }
                            });
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    // The reader is disposed whether parsing finished or the swallowed exception
                    // stopped it early.
                    reader.Dispose();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// 添加或者替换制定多语言资源
        /// </summary>
        /// <param name="type">目标语言</param>
        /// <param name="appName">程序集名称</param>
        public static void AddOrRemoveLanguageResource(LanguageType type, string appName)
        {
            string flag = GetLangugeFlag(type);
            var allLangugeRe = Application.Current.Resources.MergedDictionaries.Where(x => x.Source.OriginalString.Contains("Languages")).ToList();
            var needKeep = Application.Current.Resources.MergedDictionaries.FirstOrDefault(x => x.Source.ToString().Contains($"Languages/{flag}/{flag}.xaml"));
            if (allLangugeRe?.Count > 0 && needKeep != null && allLangugeRe.Contains(needKeep))
            {
                allLangugeRe.Remove(needKeep);
            }
            if (needKeep == null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The ResourceDictionary is created on the UI thread because setting Source
                    // loads the XAML there.
                    needKeep = new ResourceDictionary { Source = new Uri($"pack://application:,,,/{appName};component/Languages/{ flag}/{flag}.xaml", UriKind.RelativeOrAbsolute) };
                });
            }
            Application.Current.Dispatcher.Invoke(() =>
            {
                allLangugeRe.ForEach(x =>
                {
                    if (Application.Current.Resources.MergedDictionaries.Contains(x))
                    {
                        Application.Current.Resources.MergedDictionaries.Remove(x);
                    }
                });
                Application.Current.Resources.MergedDictionaries.Add(needKeep);
            });

        }
        /// <summary>
        /// 添加基础资源
        /// </summary>
        private static void InitResourceDictionary()
        {
            // Runs on the UI thread. Assets.xaml is merged only when no merged dictionary's source
            // already contains its path.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (!Application.Current.Resources.MergedDictionaries.Any(x => x.Source.OriginalString.Contains("/WPFAssets;component/Assets.xaml")))
                {
                    Application.Current.Resources.MergedDictionaries.Add(new ResourceDictionary
                    {
                        Source = new Uri("pack://application:,,,/WPFAssets;component/Assets.xaml", UriKind.RelativeOrAbsolute)
                    });
                }
                BrushConverter brushConverter = new BrushConverter();
                // ThemeColor from Updater.ini is read as a color without alpha, and the "#FF"
                // prefix makes it opaque: ThemeColor=1E90FF becomes #FF1E90FF. Without the key, a
                // fixed default color is used.
                SolidColorBrush colorBrush = brushConverter.ConvertFromString(ReadIniData().ContainsKey("ThemeColor") ? "#FF" + ReadIniData()["ThemeColor"] : "#FF0AB3CB") as SolidColorBrush;
                SolidColorBrush source = Application.Current.TryFindResource("Assets_App.ColorBrush.Button.Normal") as SolidColorBrush;
                // The shared brush resource is recolored in place rather than replaced. Elements
                // already using it therefore take on the theme color.
                if (!source.Color.Equals(colorBrush.Color))
                {
                    source.Color = colorBrush.Color;
                }
            });
        }
    }
}

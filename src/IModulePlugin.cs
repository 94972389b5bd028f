using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using Jalratro.Host;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Unity;
using LansaLin.IModule;
using LansaLin.Entities.Enum;
using LansaLin.Gobble.Services;
using System.Windows.Media.Animation;
using System.Windows.Interop;

namespace LansaLin.Gobble
{
    //plugin 入口
    public abstract class IModulePlugin
    {
        private ILog log;

        #region 插件扩建信息
        public virtual ILog Log
        {
            get
            {
                if (log == null)
                {
                    log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return log;
            }
        }

        public virtual List<string> OperateIds { get; set; }

        //插件初始化
        public abstract bool Init();
        //插件ID
        public string Id { get; set; }

        public virtual string Name { get; }

        public virtual int Sort { get; }

        public virtual int Code { get; }
        //是否有地图功能
        public virtual bool HasMap { get; }

        //是否自动恢复功能
        public virtual bool IsAutoReboot { get; set; }

        //插件的主页面
        public virtual ViewControl MainControl { get; set; }


        //是否有菜单功能
        public virtual bool IsShowToolbar { get; }
        //是否激活
        public virtual bool IsActivate { get; set; }
        //菜单工具栏
        public virtual List<ToolControl> ToolControls { get; set; }
        //设置页面
        public virtual List<ViewControl> SettingControls { get; set; }
       //是否启用选择的Channel
        public virtual bool EnableSelectedChannel { get; set; }
        //视图切换按钮样式
        public virtual ChannelViewType SelectedChannelViewType { get; set; }
        //退出当前应用是否提示
        public virtual bool AskToStay { get; set; }
        //是否支持拖拽
        public virtual bool IsDragDrop { get; set; }

        /// <summary>
        /// 摄像头树是否支持多选
        /// </summary>
        public virtual bool IsTreeMultiSelect { get; }

        //恢复方法
        public virtual void Restore(params object[] paramsArray) { }
        #endregion

        #region FCP相关属性

        public virtual bool IsMefPlugin { get;}


        public virtual int RestoreTimes { get; set; }
        public virtual int MaxRestoreTimes { get; set; }

        public virtual void PluginErrorExit(object sender, PluginErrorEventArgs e) { }

        public string FcpName { get; set; }
        public string FcpVersion { get; set; }
        public string FcpDescription { get; set; }
        public string FcpAssemblyPath { get; set; }
        public string FcpMainClass { get; set; }
        public int FcpBits { get; set; }
        public string FcpParameters { get; set; }
        #endregion
    }

    public abstract class ModulePluginBase : IModulePlugin, System.ComponentModel.INotifyPropertyChanged
    { protected ModulePluginBase()
        {
        }

        #region 插件扩建信息
        public override ViewControl MainControl
        {
            get
            {
                if (_MainControl == null)
                {
                    Init();
                }
                return _MainControl;
            }
            set { _MainControl = value; }
        }
        #endregion


        #region FCP相关属性

        public override bool IsMefPlugin => true;

        private ViewControl _MainControl;

        private System.Windows.FrameworkElement _fcpView;
        public System.Windows.FrameworkElement FcpView {
            get
            {
                return _fcpView;
            }
            set
            {
                if (_fcpView != value)
                {
                    _fcpView = value;
                    RaisePropertyChanged(nameof(FcpView));
                }
            }
        }

        public override int MaxRestoreTimes => 3;
        public override bool IsAutoReboot => true;
        public override bool IsDragDrop => true;

        public override void PluginErrorExit(object sender, PluginErrorEventArgs e)
        {
           InitFCPPlugin();
        }

        async void InitFCPPlugin()
        {
            RestoreTimes++;
            if (RestoreTimes > MaxRestoreTimes)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    GobbleServices.Container.Resolve<ErrorHandlingService>().ShowError("Reboot Times exceeded", new Exception("Reboot Times exceeds the maximum number of restarts,Please contact customer service!"));
                }));
                return;
            }
            if (!IsAutoReboot)
            {
                return;
            }
            try
            {
                Plugin plugin = await new PluginController().LoadPluginAsync(new PluginCatalogEntry()
                {
                    AssemblyPath = FcpAssemblyPath,
                    Bits = FcpBits,
                    Description = FcpDescription,
                    IsAutoReboot = IsAutoReboot,
                    MainClass = FcpMainClass,
                    Name = FcpName,
                    Parameters = FcpParameters,
                    RestoreTimes = RestoreTimes,
                    Version = FcpVersion
                });
                plugin.PluginErrorExit += new EventHandler<PluginErrorEventArgs>(PluginErrorExit);
                FcpView = plugin.View;
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    GobbleServices.Container.Resolve<ErrorHandlingService>().ShowError("Plug-in Exception", new Exception($"The wrong plug-in has been restarted and restarted: {RestoreTimes}/{MaxRestoreTimes} times, when the number of errors is greater than the maximum number of times, this plug-in will be removed!"));
                }));
            }
            catch (Exception X)
            {
                GobbleServices.Container.Resolve<ErrorHandlingService>().ShowError("Error loading plugin", X);
            }
        }
        #endregion


        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string name)
                => PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        #endregion

    }

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ExportIModulePluginAttribute : ExportAttribute, IModulePluginMetaData
    {
        public ExportIModulePluginAttribute()
            : base(typeof(ModulePluginBase))
        {
        }

        public string Name { get; set; }

        public int Sort { get; set; }

        public LansaLin.Commons.ModulePluginType Code { get; set; }
        public string Title { get; set; }
        public string Icon { get; set; }
        public string  MouseHoverIcon { get; set; }
    }

    /// <summary>
    /// 插件管理
    /// </summary>
    public class PluginsManager
    {
        //log日志管理
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static PluginsManager()
        {
            InitPluginsManager();
        }
        /// <summary>
        /// 初始用户权限
        /// </summary>
        public static void InitPluginsManager()
        {
            var allModules = LansaLin.Service.ServerContext.CompetenceServerContext.GetClientModuleDirect(LansaLin.Dal.Commons.BradeRex.CurrentUser.UserId);
            //初始化用户模块权限(因不需要递归)
            LansaLin.Dal.Commons.BradeRex.CurrentUser.AddUserModule(allModules);
        }
        //遍历MEF扩展dll
        [ImportMany(AllowRecomposition = true)]
        public IEnumerable<Lazy<ModulePluginBase, IModulePluginMetaData>> ModulePluginPlugins { get; set; }

        //获取Plugin
        public Lazy<ModulePluginBase, IModulePluginMetaData> GetModulePlugin(LansaLin.Commons.ModulePluginType moduleType)
        {
            var plugins = ModulePluginPlugins;
            if (plugins == null)
            {
                return null;
            }
            return plugins.FirstOrDefault(f => f.Metadata.Code == moduleType);
        }

        /// <summary>
        /// 获取指定模块的主窗口类型
        /// </summary>
        /// <param name="moduleType"></param>
        /// <returns></returns>
        public Type GetMainControlType(LansaLin.Commons.ModulePluginType moduleType)
        {
            var lazyPlugin = GetModulePlugin(moduleType);
            return lazyPlugin?.Value.MainControl.ViewLocator.ResolveViewType(lazyPlugin.Value.MainControl.Control);

        }

        //载入模块
        public  void LoadPlugins()
        {
            var container = new CompositionContainer(new AggregateCatalog()
            {
                Catalogs =
                {
                   new FilteredCatalog()
                }
            });
            try
            {
                container.ComposeParts(this);
                Log.Error("[Frame Plugin]:Loaded Plugins Complate");
                Log.Error($"[Frame Plugin State]:ModulePluginPlugins is Empty:{ModulePluginPlugins == null}");
                ModulePluginPlugins = ModulePluginPlugins?.OrderBy(x => x.Metadata.Sort);

            }
            catch (Exception X)
            {
                Log.Error("LoadPlugins：", X);
            }

        }

        /// <summary>
        /// 恢复模块
        /// </summary>
        /// <param name="code"></param>
        public void RestorePlugin(int code)
        {
            var plugin = ModulePluginPlugins?.FirstOrDefault(lazyPlugin => lazyPlugin.Value.Code == code);
            if (plugin == null)
            {
                Log.Error($"待恢复的插件不存在,插件ID={code}");
                return;
            }
            plugin.Value?.Restore();
        }
    }


    /// <summary>
    /// Mef加载类
    /// </summary>
    public class FilteredCatalog : ComposablePartCatalog
    {
        static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public FilteredCatalog()
        {
            var catalog = new AggregateCatalog();
            //初始已加载目录
            catalog.Catalogs.Add(new DirectoryCatalog("Modules", "LansaLin.Modules.*.dll"));
            //当前目录
            catalog.Catalogs.Add(new AssemblyCatalog(System.Reflection.Assembly.GetExecutingAssembly()));
            //搜索模块
            var listPart = new List<ComposablePartDefinition>();
            try
            {
                var partCount = catalog.Parts.Count();
                for (var i = 0; i < partCount; i++)
                {
                    try
                    {
                        var part = catalog.Parts.ElementAt(i);
                        if (part.ExportDefinitions != null && part.ImportDefinitions != null)
                        {
                            listPart.Add(part);
                        }
                    }
                    catch (Exception X)
                    {
                        Log.Error("单独模块加载异常" + X.Data);
                    }

                }
            }
            catch (System.Reflection.ReflectionTypeLoadException ex)
            {
                var i = 0;
                while (true)
                {
                    try
                    {
                        var part = catalog.Parts.ElementAt(i++);
                        if (part.ExportDefinitions != null && part.ImportDefinitions != null)
                        {
                            listPart.Add(part);
                        }
                    }
                    catch (System.Reflection.ReflectionTypeLoadException)
                    {
                        break;
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        break;
                    }
                    catch (Exception X)
                    {
                        Log.Error("单独模块加载异常" + X.Data);
                    }
                }
            }
            this.Parts = listPart.AsQueryable();
        }

        public override IQueryable<ComposablePartDefinition> Parts { get; }

    }


    /// <summary>
    /// View注册
    /// </summary>
    public class SingleInstanceViewLocator : IViewLocator
    {
        readonly IEnumerable<Assembly> assemblies;
        static Dictionary<string, Type> shortNameToTypeMapping = new Dictionary<string, Type>();
        static Dictionary<string, Type> fullNameToTypeMapping = new Dictionary<string, Type>();
        static Dictionary<string, object> nameToInstanceMapping = new Dictionary<string, object>();
        public SingleInstanceViewLocator(params Assembly[] assemblies)
        {
            this.assemblies = assemblies;
            InitTypeMapping();
        }
        public object ResolveView(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            name = GetViewTypeName(ResolveViewType(name)) ?? name;
            object view = null;
            if (nameToInstanceMapping.ContainsKey(name))
                view = nameToInstanceMapping[name];
            else
            {
                Type viewType = ResolveViewType(name);
                if (viewType != null)
                {
                    view = Activator.CreateInstance(viewType);
                    nameToInstanceMapping[name] = view;
                }
            }
            return view;
        }
        public Type ResolveViewType(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            Type type;
            if (shortNameToTypeMapping.TryGetValue(name, out type))
                return type;
            if (fullNameToTypeMapping.TryGetValue(name, out type))
                return type;
            type = GetTypes().FirstOrDefault((Type t) => t.Name == name || t.FullName == name);
            return type;
        }
        public string GetViewTypeName(Type type)
        {
            return type == null ? null : type.FullName;
        }
        IEnumerable<Type> GetTypes()
        {
            foreach (Assembly a in assemblies)
            {
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (Type item in types)
                    yield return item;
            }
        }
        void InitTypeMapping()
        {
            foreach (Type type in GetTypes())
            {
                if (!shortNameToTypeMapping.ContainsKey(type.Name))
                    shortNameToTypeMapping[type.Name] = type;
                if (!fullNameToTypeMapping.ContainsKey(type.FullName))
                    fullNameToTypeMapping[type.FullName] = type;
            }
        }

    }
}

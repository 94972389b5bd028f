/*
 * Holds the shared entity types and small helpers: a user with the module codes granted to it,
 * empty config and channel types, a JSON wrapper over Newtonsoft, a view control that pairs a view
 * locator with a view name, and a static holder for the logged-in user.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Mvvm.UI;
using LansaLin.Commons;
using LansaLin.Entities.Entities;
using Newtonsoft.Json;

namespace LansaLin.Commons
{
    /// <summary>
    /// 模块编码
    /// </summary>
    public enum ModulePluginType
    {
    }
}

namespace LansaLin.Entities.Enum
{
    public enum ChannelViewType
    {
    }
}

namespace LansaLin.Entities.Entities
{
    [Serializable]
    public class Userinfo
    {
        public Guid UserId { get; set; }

        /// <summary>
        /// 用户模块权限
        /// </summary>
        public List<ModulePluginType> UserModules { get; set; } = new List<ModulePluginType>();

        /// <summary>
        /// Appends rather than replaces, and keeps duplicates; each int is cast without a check, so
        /// {2, 5} adds (ModulePluginType)2 and (ModulePluginType)5 although the enum declares no
        /// members.
        /// </summary>
        public void AddUserModule(IEnumerable<int> modules)
        {
            UserModules.AddRange(modules.Select(code => (ModulePluginType)code));
        }
    }

    [Serializable]
    public class ClientConfig
    {
    }

    [Serializable]
    public class Channelinfo
    {
    }

    [Serializable]
    public class Channelgroupinfo
    {
    }
}

namespace LansaLin.Tools
{
    public static class JsonHelper
    {
        /// <summary>
        /// Uses default settings, so a ClientConfig, which has no properties, comes out as "{}".
        /// </summary>
        public static string SerializeObjectByNewtonJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}

namespace LansaLin.IModule
{
    public class ViewControl
    {
        public IViewLocator ViewLocator { get; set; }

        //View名称
        public string Control { get; set; }
    }

    public class ToolControl
    {
    }
}

namespace LansaLin.Dal.Commons
{
    public static class BradeRex
    {
        //当前登录用户
        public static Userinfo CurrentUser { get; set; }
    }
}

namespace LansaLin.Gobble
{
    /// <summary>
    /// 插件元数据
    /// </summary>
    public interface IModulePluginMetaData
    {
        string Name { get; }

        int Sort { get; }

        LansaLin.Commons.ModulePluginType Code { get; }

        string Title { get; }

        string Icon { get; }

        string MouseHoverIcon { get; }
    }
}

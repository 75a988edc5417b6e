namespace ReiBoot.Models
{
    /// <summary>
    /// Keys of the function config's "icon" table.
    /// </summary>
    public static class FunctionIdDefine
    {
        public const string ID_MOREFUNC = "MoreFunc";
    }
}

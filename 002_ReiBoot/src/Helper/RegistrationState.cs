namespace ReiBoot.Helper
{
    /// <summary>
    /// Only NONE is set explicitly; the rest count up from it, so SUCCESS is 0 and reordering
    /// members changes their values.
    /// </summary>
    public enum RegistrationState
    { 
        /// <summary>
        /// 还没注册
        /// </summary>
        REGISTER_RESULT_NONE = -1,
        /// <summary>
        /// 注册成功
        /// </summary>
        REGISTER_RESULT_SUCCESS, 
        //注册代码错误
        REGISTER_RESULT_CODE_INVALID,
        //注册名字错误
        REGISTER_RESULT_NAME_INVALID, 
        /// <summary>
        /// The registration has expired.
        /// </summary>
        REGISTER_RESULT_EXPIRES,
        //注册号已经达到在线最大激到数
        REGISTER_RESULT_PC_LIMIT, 
        //没有权限注册
        REGISTER_RESULT_NO_PERMISSIN,
        //其他错误
        REGISTER_RESULT_OTHER, 
    };
}

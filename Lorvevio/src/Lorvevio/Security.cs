namespace Lorvevio
{
    /// <summary>
    /// Constants shared within the assembly.
    /// </summary>
    class Security
    {
        /// <summary>
        /// 解析验签混淆
        /// </summary>
        internal const string secert= "YOUR_SECRET";
        /// <summary>
        /// ReqID
        /// </summary>
        internal const string Appkey= "YOUR_APP_KEY";
    }
}

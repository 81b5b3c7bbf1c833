using System;
/// <summary>
/// 资源文件加载回调事件
/// 该接口封装了资源文件加载的相关事件，用户可以通过实现该接口加载资源文件。
/// </summary>
public interface ILoadBundleEventHandler
{
    /// <summary>
    /// 资源文件开始加载
    /// </summary>
    /// <param name="url">加载的URL链接地址</param>
    void OnLoadBundleStart(String url);
    /// <summary>
    /// 资源文件加载进度
    /// </summary>
    /// <param name="progress">加载的进度</param>
    void OnLoadBundleProgress(float progress);
    /// <summary>
    /// 资源文件加载完成
    /// </summary>
    void OnLoadBundleComplete();
     /// <summary>
    /// 资源文件加载发生了错误
    /// </summary>
    /// <param name="error">出错信息描述</param>
    void OnLoadBundleError(Exception error);
}

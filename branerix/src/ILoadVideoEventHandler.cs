using System;
/// <summary>
/// 视频加载回调事件
/// 该接口封装了视频文件加载的相关事件，用户可以通过实现该接口加载视频文件。
/// </summary>
public interface ILoadVideoEventHandler
{
    /// <summary>
    /// 视频资源开始加载事件
    /// </summary>
    /// <param name="url">视频的URL链接地址</param>
    void OnLoadStart(string url);
    /// <summary>
    /// 视频资源加载中事件
    /// </summary>
    /// <param name="progress">加载的进度</param>
    void OnLoadProgress(float progress);
    /// <summary>
    /// 视频资源加载完成事件
    /// </summary>
    void OnLoadComplete();
    /// <summary>
    /// 视频资源加载出现错误事件
    /// </summary>
    /// <param name="error">错误信息描述</param>
    void OnLoadError(Exception error);
}

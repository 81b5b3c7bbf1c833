/// <summary>
/// 云服务接口
/// </summary>
public interface ICloudRecoEventHandler
{
    /// <summary>
    /// 云服务开始基调方法
    /// </summary>
    void OnCloudStart();
    /// <summary>
    /// 云服务结束获取结果方法
    /// </summary>
    /// <param name="result">回调返回的结果类型</param>
    void OnCloudComplete(branerix.CloudReco.CloudRecoResult result);
}

/*
 * Lets a displayed model be scaled by a two-finger pinch, and pauses and resumes a child video
 * player with the application. While scalable is set, Update runs the pinch check each frame,
 * which moves distance within 0.2 to 5, and then writes distance into localScale.
 * OnApplicationPause disables an enabled child video player and records that in pauseflag, and a
 * later resume or OnEnable turns it back on only when that flag is set. Static helpers reparent a
 * transform under a scene node taken from CUnityRoot.instance, and test for or fetch a child video
 * player. AddCollider replaces all colliders with one box around every child renderer.
 */
using VideoPlayerBehaviour = branerix.VideoPlayer;
using LuaInterface;
using UnityEngine;

public enum ModelType
{
    none,
    Gyro,
    Static
}
public class CUnityModel : CUnityBase
{
    private float lastDist=0f;//上一次两个触摸点之间的距离  
    private float curDist=0f;//当前两个触摸点之间的距离  
    /// <summary>
    /// Set only when OnApplicationPause itself disabled the video player, so a resume never turns
    /// on a player that something else had disabled.
    /// </summary>
    private bool pauseflag = false;
    private float pinchSpeed = 10;//缩放速度
    /// <summary>
    /// Uniform scale factor written to localScale each frame while scalable is true; the pinch code
    /// keeps it between 0.2 and 5.
    /// </summary>
    public float distance = 1f;
    /// <summary>
    /// When false, Update neither reads touches nor writes localScale; OnDisable and OnDestroy
    /// clear it, and nothing here sets it back to true.
    /// </summary>
    public bool scalable = true;
    /// <summary>
    /// Turns the child video player back on when this component is enabled again after the
    /// application pause disabled it.
    /// </summary>
    private void OnEnable()
    {
        VideoPlayerBehaviour temp = this.GetComponentInChildren<VideoPlayerBehaviour>();
        if(temp!=null)
        {
            if (pauseflag)
            {
                temp.enabled = true;
                pauseflag = false;
            }
        }
    }
    /// <summary>
    /// Resets the scale factor and turns pinch scaling off; localScale itself is not reset, because
    /// only Update writes it.
    /// </summary>
    private void OnDisable()
    {
        this.scalable = false;
        this.distance = 1f;
    }
    /// <summary>
    /// While scalable is true, localScale is overwritten from distance every frame, so other
    /// changes to localScale do not last.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (scalable)
        {
            TouchEvnet();
            //缩放
            this.transform.localScale = distance * Vector3.one;
        }
    }

    /// <summary>
    /// 触屏事件
    /// </summary>
    void TouchEvnet()
    {
        // Only the first two touches are read; any further fingers are ignored.
        if (Input.touchCount > 1)
        {
            //判断如果有一个手指在屏幕上移动  
            if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
            {
                Touch oneTouch = Input.GetTouch(0);
                Touch twoTouch = Input.GetTouch(1);
                //当前两个手指之间的距离  
                curDist = Vector2.Distance(oneTouch.position, twoTouch.position);
                // Direction comes from comparing with lastDist, which is updated only during a
                // pinch, so a new pinch compares against where the last one ended (0 at first, so
                // the first pinch grows the model). The step is the distance between the two
                // fingers' deltaPosition vectors times pinchSpeed / 500, e.g. deltas (3,0) and
                // (-3,0) give 6 * 10 / 500 = 0.12.
                if (curDist > lastDist)
                {
                    //放大手势  
                    this.distance += Vector2.Distance(oneTouch.deltaPosition, twoTouch.deltaPosition) * pinchSpeed / 500f;
                }
                else
                {
                    //缩小手势  
                    this.distance -= Vector2.Distance(oneTouch.deltaPosition, twoTouch.deltaPosition) * pinchSpeed / 500f;
                }
                this.distance = Mathf.Clamp(this.distance, 0.2f, 5f);
                lastDist = curDist;
            }
        }
    }
    /// <summary>
    /// 通过从lua中传输的数据类型，设置temp到相应的场景tran下（静态场景、动态场景）
    /// </summary>
    /// <param name="type"></param>
    /// <param name="tran"></param>
    public static void SetType(ModelType type, Transform tran)
    {
        // The none and Gyro values, and any value not listed, go under m_GyroScene; only Static
        // goes under m_StaticScene. CUnityRoot.instance must already be set, which happens in its
        // Start.
        switch (type)
        {
            case ModelType.none:
                tran.SetParent(CUnityRoot.instance.GetAttr("m_GyroScene"));
                break;
            case ModelType.Gyro:
                tran.SetParent(CUnityRoot.instance.GetAttr("m_GyroScene"));
                break;
            case ModelType.Static:
                tran.SetParent(CUnityRoot.instance.GetAttr("m_StaticScene"));
                break;
            default:
                tran.SetParent(CUnityRoot.instance.GetAttr("m_GyroScene"));
                break;
        }
    }
    /// <summary>
    /// 查找temp的子节点中是否有视频节点，有则true，没有则false
    /// </summary>
    /// <param name="tran"></param>
    /// <returns></returns>
    public static bool CheckVideo(Transform tran)
    {
        // GetComponentInChildren also checks tran itself, and by default only active objects.
        if (tran.GetComponentInChildren<VideoPlayerBehaviour>() != null)
            return true;
        return false;
    }
    /// <summary>
    /// 获取temp的子节点是否有视频节点
    /// </summary>
    /// <param name="tran"></param>
    /// <returns></returns>
    public static VideoPlayerBehaviour GetVideoPlayer(Transform tran)
    {
        return tran.GetComponentInChildren<VideoPlayerBehaviour>();
    }
    void OnDestroy()
    {
        // Same reset as OnDisable.
        this.scalable = false;
        this.distance = 1f;
    }
    /// <summary>
    /// 计算碰撞的大小和位置
    /// </summary>
    public void AddCollider()
    {
        // Measures renderer bounds with the model at the origin, with no rotation and unit scale,
        // so the world-space bounds equal the model's local frame. The saved pose is restored at
        // the end.
        Transform m_Model = this.m_Tran;

        Vector3 pos = m_Model.position;
        Quaternion rot = m_Model.rotation;
        Vector3 scale = m_Model.localScale;

        m_Model.position = Vector3.zero;
        m_Model.rotation = Quaternion.Euler(Vector3.zero);
        m_Model.localScale = Vector3.one;
        // Every existing collider on the model and its children is removed at once with
        // DestroyImmediate, so only the new box is left.
        Collider[] collider = m_Model.GetComponentsInChildren<Collider>();
        foreach (Collider c in collider)
        {
            DestroyImmediate(c);
        }
        // The average of the renderer centres seeds the bounds, so the box does not stretch to
        // include the world origin as a zero-sized Bounds at the origin would.
        Vector3 all = Vector3.zero;
        Renderer[] all_renderers = m_Model.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in all_renderers)
        {
            all += r.bounds.center;
        }
        all /= m_Model.GetComponentsInChildren<Renderer>().Length;
        // Example: renderers of size 2 centred at (0,1,0) and (0,3,0) give a seed at (0,2,0), and
        // the bounds grow to centre (0,2,0) and size (2,4,2).
        Bounds b = new Bounds(all, Vector3.zero);
        foreach (Renderer r in all_renderers)
        {
            b.Encapsulate(r.bounds);
        }
        BoxCollider boxCollider = m_Model.gameObject.AddComponent<BoxCollider>();
        // The position is zero at this point, so the centre needs no other transform to be in
        // local space.
        boxCollider.center = b.center - m_Model.position;
        boxCollider.size = b.size;

        m_Model.position = pos;
        m_Model.rotation = rot;
        m_Model.localScale = scale;
    }
    /// <summary>
    /// Disables only a player that is enabled, so the flag marks just the players this method
    /// switched off.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        VideoPlayerBehaviour temp = this.GetComponentInChildren<VideoPlayerBehaviour>();
        if (temp != null)
        {
            if (pause)
            {
                if (temp.enabled)
                {
                    temp.enabled = false;
                    pauseflag = true;
                }
            }
            else
            {
                if (pauseflag)
                {
                    temp.enabled = true;
                    pauseflag = false;
                }
            }
        }
    }
}

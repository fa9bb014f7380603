/*
 * Moves a cannon shell in a straight line along the cannon's forward vector each physics step, and
 * destroys it once the distance travelled reaches its limit. Create spawns the shell from the
 * cannon's prefab at the fire point, scales it, and parents it to the cannon while keeping its
 * world position.
 */
using UnityEngine;

/// <summary>
/// 大炮机兽的炮弹：从发射点沿大炮朝向直线飞行。作为大炮的子物体，玩家被击中时死因可追溯到大炮
/// </summary>
public class Shell : MonoBehaviour
{
    /// <summary>
    /// 速度的单位时间：速度为每0.1秒（大炮计时器的间隔）飞行的距离
    /// </summary>
    const float SPEED_UNIT_TIME = 0.1f;

    Vector3 m_Direction;
    float m_Speed;
    float m_FlyDistance;
    float m_MaxDistance;

    /// <summary>
    /// autoDisappear 为 true 时飞行 distance 后消失，否则飞出地图范围后消失
    /// </summary>
    public static Shell Create(GameObject owner, Transform point, float speed, float distance, bool autoDisappear, float size)
    {
        CannonRobot cannon = owner.GetComponent<CannonRobot>();
        GameObject go = Instantiate(cannon.shellPrefab, point.position, point.rotation);
        go.transform.localScale = Vector3.one * size;
        go.transform.SetParent(owner.transform, true);

        Shell shell = go.GetComponent<Shell>();
        shell.m_Direction = cannon.GetForwardVector();
        shell.m_Speed = speed;
        shell.m_MaxDistance = autoDisappear ? distance : MapCreater.instance.mapSize.magnitude;
        return shell;
    }

    void FixedUpdate()
    {
        // Speed is distance per 0.1 s. With speed 1 and a 0.02 s fixed step, the shell moves 1 /
        // 0.1 × 0.02 = 0.2 per step.
        float step = m_Speed / SPEED_UNIT_TIME * Time.fixedDeltaTime;
        transform.position += m_Direction * step;
        m_FlyDistance += step;
        if (m_FlyDistance >= m_MaxDistance)
        {
            Destroy(gameObject);
        }
    }
}

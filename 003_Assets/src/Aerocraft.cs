/*
 * Ties a companion to a player: SetIn stores the player and connects the spring joint to the
 * player's R2D body, and each physics step teleports the companion onto the player once it is 2.56
 * units or more away.
 */
using UnityEngine;

public class Aerocraft : MonoBehaviour
{
  private SpringJoint2D _joint;

  public SpringJoint2D Joint
  {
    get { return _joint ?? (_joint = GetComponent<SpringJoint2D>()); }
  }

  private Collider2D _collider;
  public Collider2D Collider
  {
    get { return _collider ?? (_collider = GetComponent<Collider2D>()); }
  }

  public PlayerAction masterPlayer { get; set; }

  private Animator m_Animator;
  public Animator animator
  {
    get { return m_Animator ?? (m_Animator = GetComponent<Animator>()); }
  }

  public void SetIn(PlayerAction player)
  {
    masterPlayer = player;
    Joint.connectedBody = player.R2D;
  }
  public static readonly Vector2 IDLE_POSITION = new Vector2(-0.15f, 0.3f);
  public const float MAX_FLY_DISTANCE = 2.56f;
  /// <summary>
  /// This reads masterPlayer without a check, so SetIn must be called before the first physics
  /// step.
  /// </summary>
  private void FixedUpdate()
  {
    if (Vector2.Distance(masterPlayer.transform.position, transform.position) >= MAX_FLY_DISTANCE)
    {
      transform.position = masterPlayer.transform.position;
    }
  }
}

/*
 * Runs an orthographic camera as a static singleton that follows a target, scrolls, drags and
 * zooms. Each frame, Update calls CameraMoveCompute, which reads the mouse, works out an
 * edge-driven follow offset (m_MoveUnit), and handles roaming edge scroll, right-button drag and
 * wheel zoom. FixedUpdate then smooth-damps toward the followed target plus that offset. All
 * movement goes through the cameraPos setter, which clamps the position and writes the transform.
 * All zoom goes through the height setter, which clamps to [minHeight, maxHeight] and writes
 * Camera.main.orthographicSize. Awake caches the components, and Start sets the height limits
 * before assigning the first height.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.ImageEffects;
public class GameCamera : MonoBehaviour {
  private Animator m_Animator;
  public Animator animator {
    get {
      // Looks up the Animator on first access and reuses the cached reference afterwards.
      return m_Animator ?? (m_Animator = GetComponent<Animator>());
    }
  }
  private GLGridCreator m_GlGridCreator;
  public bool IsOpenFixComponentPosition() {
    // Reads the GLGridCreator component fetched in Awake, so it depends on Awake having run first.
    return m_GlGridCreator.enabled;
  }

  public const float CAMERA_ASPECT = 1.777777777f;

  public static float GetScreenAspect() {
    // Logs the aspect on every call before returning it.
    print((Screen.width * 1.0f / Screen.height));
    return Screen.width * 1.0f / Screen.height;
  }
  private float m_CameraViewHeight;
  public float cameraViewHeight {
    get {
      // Reads Camera.main directly rather than m_CameraViewHeight, so it reflects the last height
      // set.
      return Camera.main.orthographicSize;
    }
  }
  private float m_CameraViewWidth;
  public float cameraViewWidth {
    get {
      // Derived from the fixed aspect rather than the screen; a height of 2.5 gives a width of
      // about 4.444.
      return cameraViewHeight * CAMERA_ASPECT;
    }
  }

  /// <summary>
  /// Assigned in Awake, so if several exist, the last one to wake is the one held here.
  /// </summary>
  public static GameCamera instance;
  private VignetteAndChromaticAberration m_VignetteComp;
  private ColorCorrectionCurves m_CCCComp;
  [Range(1, 10)]
  public float moveSpeed = 10f;
  [Range(1, 10)]
  public float mouseWheelSpeed = 3f;

  /// <summary>
  /// Both stay 0 until Start sets 1 and 16, so any height assigned before Start is clamped to 0.
  /// </summary>
  public float maxHeight = 0;
  public float minHeight = 0;

  private Transform m_FollowedTarget;
  public bool canDrag {
    get;
    set;
  }
  public bool canMove {
    get;
    set;
  }
  public bool canRoaming {
    get;
    set;
  }

  public bool canChangePerspective {
    get;
    set;
  }

  private Camera m_TargetCamera;
  [HideInInspector]
  public Camera targetCamera {
    get {
      return m_TargetCamera ?? (m_TargetCamera = GetComponent<Camera>());
    }
  }

  public bool isOccupied {
    get;
    set;
  }

  private float m_Height;
  public float height {
    get {
      return m_Height;
    }
    // Clamps before applying; with limits 1 and 16, assigning 20 stores 16 and assigning 0.5
    // stores 1.
    set {
      m_Height = value;
      if (m_Height > maxHeight) {
        m_Height = maxHeight;
      }
      else if (m_Height < minHeight) {
        m_Height = minHeight;
      }
      Camera.main.orthographicSize = m_Height;
    }
  }
  private const float DEFAULT_HEIGHT = 2.5f;

  private const float MAX_X = 4.4444447f;
  private const float MAX_Y = 2.5f;


  private Vector2 m_CameraPos;
  /// <summary>
  /// Defaults to (0,0), which collapses every cameraPos to the origin until a real threshold is
  /// assigned.
  /// </summary>
  public Vector2 cameraPosThreshold {
    get;
    set;
  }
  public Vector2 cameraPos {
    get {
      return m_CameraPos;
    }
    set {
      m_CameraPos = value;
      // Keeps the camera within MAX_X and MAX_Y of the followed target unless roaming; with the
      // target at x=10, a requested x of 20 becomes 14.444.
      if (m_FollowedTarget && !canRoaming) {
        if (m_CameraPos.x >= m_FollowedTarget.position.x + MAX_X) {
          m_CameraPos = new Vector2((m_FollowedTarget.position.x + MAX_X), m_CameraPos.y);
        }
        if (m_CameraPos.x <= m_FollowedTarget.position.x - MAX_X) {
          m_CameraPos = new Vector2((m_FollowedTarget.position.x - MAX_X), m_CameraPos.y);
        }

        if (m_CameraPos.y >= m_FollowedTarget.position.y + MAX_Y) {
          m_CameraPos = new Vector2(m_CameraPos.x, (m_FollowedTarget.position.y + MAX_Y));
        }
        if (m_CameraPos.y <= m_FollowedTarget.position.y - MAX_Y) {
          m_CameraPos = new Vector2(m_CameraPos.x, (m_FollowedTarget.position.y - MAX_Y));
        }

      }
      // The origin-centred threshold box is applied after the follow clamp, so it wins if the two
      // disagree.
      if (m_CameraPos.x >= cameraPosThreshold.x) {
        m_CameraPos = new Vector2(cameraPosThreshold.x, m_CameraPos.y);
      }
      if (m_CameraPos.y >= cameraPosThreshold.y) {
        m_CameraPos = new Vector2(m_CameraPos.x, cameraPosThreshold.y);
      }

      if (m_CameraPos.x <= -cameraPosThreshold.x) {
        m_CameraPos = new Vector2(-cameraPosThreshold.x, m_CameraPos.y);
      }
      if (m_CameraPos.y <= -cameraPosThreshold.y) {
        m_CameraPos = new Vector2(m_CameraPos.x, -cameraPosThreshold.y);
      }

      // Only x and y come from cameraPos; the existing z depth is kept.
      transform.position = new Vector3(m_CameraPos.x, m_CameraPos.y, transform.position.z);
    }
  }

  public bool canZoom {
    get;
    set;
  }

  #region 移动规则
  public bool isAttachScreenEdge {
    get;
    set;
  }
  public bool isAttachMoveableEdge {
    get;
    set;
  }
  private Vector2 m_ScreenCenter;
  private Vector2 screenCenter {
    get {
      // Computed lazily and only while still the zero vector, so a resolution change after first
      // use is not picked up.
      if (m_ScreenCenter.magnitude == 0) {
        m_ScreenCenter = new Vector2(Screen.width, Screen.height) * 0.5f;
      }
      return m_ScreenCenter;
    }
  }

  private Rect m_ScreenRect;
  public Rect screenRect {
    get {
      return m_ScreenRect;
    }
  }

  private Vector2 moveableSize {
    get {
      // 60% of the screen; at 1280x720 this is 768x432, centred so that Start places moveableRect
      // at (256,144).
      return (new Vector2(Screen.width, Screen.height)) * 0.6f;
    }
  }
  private Rect m_MoveableRect;
  public Rect moveableRect {
    get {
      return m_MoveableRect;
    }
  }

  [System.Obsolete("使用16:9形判定区域")]
  private float m_MoveableDistance;

  [System.Obsolete]
  private float m_MaxHorDistance;
  [System.Obsolete]
  private float m_MaxVerDistance;

  private float m_L;
  private float m_R;
  private float m_T;
  private float m_B;

  private Vector2 m_CameraVelocity;
  private Vector2 m_MouseToScreenCenter;
  [System.Obsolete]
  private float m_DistanceToScreenCenter;
  private float m_VerMoveRate;
  private float m_HorMoveRate;
  private Vector2 m_MoveUnit;

  private float m_MouseX;
  private float m_MouseY;


  #endregion

  private float m_CameraTweenTime;
  public float maxTweenSpeed {
    get;
    set;
  }
  public const float CAMERA_TWEEN_TIME = 0.2f;
  public const float DEFAULT_TWEEN_SPEED = 5f;
  private void Awake() {
    instance = this;
    m_VignetteComp = GetComponent<VignetteAndChromaticAberration>();
    m_VignetteComp.enabled = false;
    m_CCCComp = GetComponent<ColorCorrectionCurves>();
    m_CCCComp.enabled = false;
    m_GlGridCreator = GetComponent<GLGridCreator>();
    m_CameraTweenTime = CAMERA_TWEEN_TIME;
    canChangePerspective = false;

  }
  // Use this for initialization
  void Start() {
    // Insets 20 pixels from every edge; the mouse leaving this rect counts as touching the screen
    // edge.
    m_ScreenRect = new Rect(20, 20, Screen.width - 40, Screen.height - 40);
    m_MoveableRect = new Rect((Screen.width - moveableSize.x) / 2f, (Screen.height - moveableSize.y) / 2f, moveableSize.x, moveableSize.y);
    //Init CameraView
    minHeight = 1f;
    maxHeight = 16f;
    height = DEFAULT_HEIGHT;
    canDrag = true;
    // Drag ends up enabled only in MapEditing, which overrides the unconditional true above.
    if (GameConfig.gameMode == GameMode.MapEditing) {
      canDrag = true;
    }
    else {
      canDrag = false;
    }
    canZoom = GameConfig.gameMode == GameMode.MapEditing ? true : false;
  }
  private void Update() {
    CameraMoveCompute();
    if (GameConfig.gameMode == GameMode.MapEditing && Input.GetMouseButtonDown(2)) {
      // Middle click in the editor resets the zoom to the default, still going through the height
      // clamp.
      height = 2.5f;
    }
    if (canRoaming && m_FollowedTarget && !isOccupied && Input.GetKeyDown(KeyCode.Space)) {
      // Space snaps to the target while roaming; the threshold clamp in cameraPos still applies.
      cameraPos = m_FollowedTarget.position;
    }
  }
  void CameraMoveCompute() {
    //Input
    m_MouseX = Input.GetAxis("Mouse X");
    m_MouseY = Input.GetAxis("Mouse Y");
    //Compute
    isAttachScreenEdge = !screenRect.Contains(Input.mousePosition);
    m_MouseToScreenCenter = (Vector2)Input.mousePosition - screenCenter;
    isAttachMoveableEdge = !moveableRect.Contains(Input.mousePosition);
    // Edge push only happens outside the central moveable rect. Each side's rate is the
    // DisPoint2Line value for that screen edge divided by the margin width (screenCenter.x minus
    // half of moveableRect.width, which is 256 at 1280 wide). The result is shifted so that a
    // value of 0 gives a full push of magnitude 1 and a value equal to the margin gives 0.
    if (isAttachMoveableEdge && canChangePerspective) {
      m_CameraTweenTime = CAMERA_TWEEN_TIME;
      maxTweenSpeed = DEFAULT_TWEEN_SPEED;
      m_L = (CommonTools.DisPoint2Line(Input.mousePosition, new Vector2(screenRect.x, 0), new Vector2(screenRect.x, 1)) / (screenCenter.x - (moveableRect.width / 2f))) - 1f;
      m_R = 1f - (CommonTools.DisPoint2Line(Input.mousePosition, new Vector2(screenRect.x + screenRect.width, 0), new Vector2(screenRect.x + screenRect.width, 1)) / (screenCenter.x - (moveableRect.width / 2f)));
      m_T = 1f - (CommonTools.DisPoint2Line(Input.mousePosition, new Vector2(0, screenRect.y + screenRect.height), new Vector2(1, screenRect.y + screenRect.height)) / (screenCenter.y - (moveableRect.height / 2f)));
      m_B = (CommonTools.DisPoint2Line(Input.mousePosition, new Vector2(0, screenRect.y), new Vector2(1, screenRect.y)) / (screenCenter.y - (moveableRect.height / 2f))) - 1f;

      // Left and bottom are forced into [-1,0] and right and top into [0,1], so the sign of each
      // rate encodes its direction.
      m_L = Mathf.Clamp(m_L, -1f, 0);
      m_R = Mathf.Clamp01(m_R);
      m_T = Mathf.Clamp01(m_T);
      m_B = Mathf.Clamp(m_B, -1f, 0);


      // The side is chosen from the mouse position relative to the screen centre, so only one
      // horizontal and one vertical rate applies.
      m_HorMoveRate = m_MouseToScreenCenter.x <= 0 ? (m_L) : (m_R);
      m_VerMoveRate = m_MouseToScreenCenter.y <= 0 ? (m_B) : (m_T);
    }
    else {
      // Inside the moveable rect, or with perspective change off, the offset drops to zero. The
      // shorter tween time and the cap of 100 let the camera settle back onto the target quickly.
      m_CameraTweenTime = CAMERA_TWEEN_TIME / 2f;
      maxTweenSpeed = 100f;
      m_HorMoveRate = m_VerMoveRate = 0;
    }

    // Scales the rates into world offsets; a left rate of -1 shifts the follow point by -4.444 in
    // x.
    m_MoveUnit = new Vector2(m_HorMoveRate * MAX_X, m_VerMoveRate * MAX_Y);

    if (canMove && isAttachScreenEdge && canRoaming) {
      // Roaming edge scroll moves toward the mouse direction from the centre at 10 units per
      // second, regardless of distance.
      Vector3 cb = (Input.mousePosition - (Vector3)screenCenter).normalized;
      cameraPos += new Vector2(cb.x, cb.y) * Time.deltaTime * 10f;
    }
    if (Input.GetMouseButton(1) && canDrag) {
      isDragging = true;
      // Dragging drops the follow target, and nothing here restores it; StartFollowWith must be
      // called again.
      m_FollowedTarget = null;
      // Moves opposite to the mouse delta; with moveSpeed 10 and a fixedDeltaTime of 0.02, each
      // axis unit of mouse movement moves the camera 1 unit.
      cameraPos = cameraPos - new Vector2(m_MouseX, m_MouseY) * moveSpeed * Time.fixedDeltaTime * 5f;
    }
    else {
      isDragging = false;
    }
    //视野大小
    if (canZoom && !EventSystem.current.IsPointerOverGameObject()) {
      float sw = Input.GetAxis("Mouse ScrollWheel");
      height -= sw * mouseWheelSpeed;
    }
  }
  public bool isDragging {
    get; set;
  }

  void FixedUpdate() {
    // Follows only when movement is allowed, not roaming, and a target is set.
    if (canMove && !canRoaming && m_FollowedTarget) {
      if (!isOccupied) {
        cameraPos = Vector2.SmoothDamp(cameraPos, (Vector2)m_FollowedTarget.position + m_MoveUnit, ref m_CameraVelocity, m_CameraTweenTime, maxTweenSpeed, Time.fixedDeltaTime);
      }
      else {
        // While occupied, following continues only in these two modes, and it aims at the bare
        // target without the edge offset.
        if (GameConfig.gameMode == GameMode.StoryMode || GameConfig.gameMode == GameMode.MapEditing) {
          cameraPos = Vector2.SmoothDamp(cameraPos, (Vector2)m_FollowedTarget.position, ref m_CameraVelocity, m_CameraTweenTime, maxTweenSpeed, Time.fixedDeltaTime);
        }
      }
    }
  }
  public void TweenMoveToPoint(Vector2 point) {
    // Performs a single damping step, so callers must invoke it repeatedly. It shares
    // m_CameraVelocity with FixedUpdate, so the two influence each other's smoothing.
    cameraPos = Vector2.SmoothDamp(cameraPos, point, ref m_CameraVelocity, CAMERA_TWEEN_TIME, maxTweenSpeed, Time.fixedDeltaTime);
  }
  public void TweenMoveTo(Transform tran) {
    TweenMoveToPoint(tran.position);
  }

  public void TweenMoveToFollowed() {
    if (m_FollowedTarget == null) { return; }
    TweenMoveTo(m_FollowedTarget);
  }

  public void StartFollowWith(Transform target) {
    m_FollowedTarget = target;
  }
  public void StopFollowWith(Transform target) {
    // Clears the target only if it matches, so a stop for a different transform leaves the current
    // follow intact.
    if (m_FollowedTarget == target) {
      m_FollowedTarget = null;
    }
  }
  #region Image Effect
  public void OpenVignetteEffect(bool flag) {
    // Both image effects start disabled in Awake and are switched on only through these methods.
    m_VignetteComp.enabled = flag;
  }

  public void SetDarkScreenForPlayerControllerState(bool state) {
    //暂停时为深灰，否则浅灰
    m_VignetteComp.intensity = state ? 0.3f : 0.4f;
  }

  public void OpenColdLightEffect(bool flag) {
    m_CCCComp.enabled = flag;
  }

  public void SetSaturation(float value) {
    // Tweens the saturation from its current value to the new one over 0.25 seconds using DOTween.
    DOTween.To(() => m_CCCComp.saturation, (x) => m_CCCComp.saturation = x, value, 0.25f);
  }

  #endregion
}

/*
 * Snaps a ScrollRect so that one child of its content lands on the viewport's position after the
 * user lets go. A drag end, a pointer up, or a pointer up on either scrollbar picks the child that
 * FindCenterObject reports. A coroutine from the ScrollRectExtensions methods then animates the
 * content toward that child, with the start and end events raised around it; in FLICK mode, flick
 * gestures step to the neighbouring child instead. Separately, every scroll change refreshes
 * m_currentTransform and raises OnCenterChange when the centre child changes. m_coAdsorb holds the
 * one running snap, which any new snap, drag start or immediate move stops first; Initialize, run
 * from Start or called earlier, registers the scrollbar and scroll listeners.
 */
namespace QUALEREX.Usefully {
  using System.Collections.Generic;
  using QUALEREX.Usefully.ScrollRectExtensions;
  using UnityEngine;
  using UnityEngine.Events;
  using UnityEngine.EventSystems;
  using UnityEngine.UI;

  /// <summary>カスタムスクロールビューコンポーネント</summary>
  [RequireComponent(typeof(ScrollRect))]
  [ExecuteInEditMode]
  public class ScrollRectAdsorb : MonoBehaviour, IInitializePotentialDragHandler,
                                  IEventSystemHandler, IBeginDragHandler, IEndDragHandler,
                                  IPointerUpHandler {
    /// <summary>
    /// When set, Initialize replaces the ScrollRect's movement type with m_overrideMovementType.
    /// </summary>
    [SerializeField, Header("Settings")]
    bool m_bOverrideMovementType = true;

    /// <summary>
    /// When set, Initialize turns off the ScrollRect's inertia so velocity left over from a drag is
    /// not applied while the snap moves the content.
    /// </summary>
    [SerializeField]
    bool m_bInertiaDisable = true;

    /// <summary>
    /// Chooses which extension coroutine SetTarget starts; Local still passes the target's world
    /// position, while Relative passes the transform itself.
    /// </summary>
    [SerializeField]
    AdsorbCoordinate m_adsorbCoordinate = AdsorbCoordinate.World;

    /// <summary>
    /// Easing of the snap animation; the default eases in and out from 0 to 0.3 on its time axis.
    /// </summary>
    [SerializeField]
    AnimationCurve m_absorbCurve =
        AnimationCurve.EaseInOut(0, 0, 0.3f, 1);

    [SerializeField]
    OnAdsorbStartEvent m_onAdsorbStart = new OnAdsorbStartEvent();

    [SerializeField]
    OnAdsorbEndEvent m_onAdsorbEnd = new OnAdsorbEndEvent();

    [SerializeField]
    OnCenterChangeEvent m_onCenterChange = new OnCenterChangeEvent();

    [SerializeField]
    ScrollRect.MovementType m_overrideMovementType;

    [SerializeField]
    OperationMode m_operationMode;
    public enum AdsorbCoordinate {
      Local,   /// スクロールビューの子座標系を使用
      World,   /// ワールド座標系を使用
      Relative /// 相対位置を使用
    }

    private enum OperationMode {
      DRAG, /// ドラッグ操作で吸着先を設定
      FLICK /// フリック操作で吸着先を設定
    }

    [System.Serializable] public class OnAdsorbStartEvent : UnityEvent<Transform> {}

    [System.Serializable] public class OnAdsorbEndEvent : UnityEvent<Transform> {}

    [System.Serializable]
    public class OnCenterChangeEvent : UnityEvent<Transform, Transform> {}

    [System.Serializable]
    public class OnPrevSetTargetNextPrevEvent : UnityEvent<bool> {}

    /// <summary>
    /// Raised with true by SetTargetPrev and with false by SetTargetNext whenever they pass the
    /// drag check, even when no move follows.
    /// </summary>
    public OnPrevSetTargetNextPrevEvent OnPrevSetTargetNextPrev { get; private set; } =
        new OnPrevSetTargetNextPrevEvent();

    /// 設定されているスクロールビューを取得
    public ScrollRect ScrollView {
      get {
        // Cached on first access so GetComponent runs once.
        if (null == m_scrollView) {
          m_scrollView = GetComponent<ScrollRect>();
        }
        return m_scrollView;
      }
    }

    /// 吸着した時のイベント
    public OnAdsorbEndEvent OnAdsorbEnd {
      get { return m_onAdsorbEnd; }
    }

    /// 中心が変わった時のイベント
    public OnCenterChangeEvent OnCenterChange {
      get { return m_onCenterChange; }
    }

    ScrollRect m_scrollView;
    /// <summary>
    /// Handle of the running snap, cleared by its completion callback or by StopAdsorb; IsAdsorbing
    /// tests it.
    /// </summary>
    Coroutine m_coAdsorb;

    /// <summary>
    /// The child last reported at the centre; updated on every scroll change, so it can differ from
    /// the last snapped child while content moves.
    /// </summary>
    Transform m_currentTransform;
    /// <summary>
    /// Set by the end-event listener added in Initialize; when it differs from m_currentTransform
    /// the view has moved off its last snapped child, which IsStraddleNow reports.
    /// </summary>
    Transform m_lastAdsorbIdxTransform;
    /// <summary>
    /// Target of the running snap, used by SetTarget(int) to ignore a request for the child already
    /// being approached.
    /// </summary>
    Transform m_currentTargetTransform = null;

    bool m_bInitialized = false;
    bool m_bDragging = false;
    /// <summary>
    /// Copied from m_bDragging in LateUpdate, after this frame's input events, so during the next
    /// frame's events it tells whether a drag was in progress on the frame before.
    /// </summary>
    bool m_bDraggingPrevFrame = false;

    void Awake() {
      // FLICK mode expects a CommonFlick on the same object; horizontal views step forward on a
      // left flick, vertical ones on an upward flick.
      if (m_operationMode == OperationMode.FLICK) {
        var flick = gameObject.GetComponent<CommonFlick>();
        flick.targetRect = this.transform as RectTransform;
        if (ScrollView.horizontal) {
          flick.onFlickLeft.AddListener(() => { SetTargetNext(); });
          flick.onFlickRight.AddListener(() => { SetTargetPrev(); });
        } else {
          flick.onFlickUp.AddListener(() => { SetTargetNext(); });
          flick.onFlickDown.AddListener(() => { SetTargetPrev(); });
        }
      }
    }

    void Start() { Initialize(); }

    /// 初期化
    public void Initialize() {
      // Prevents the listeners being added twice when Initialize is called before Start.
      if (m_bInitialized) {
        return;
      }
      m_bInitialized = true;
      m_currentTransform = ScrollView.FindCenterObject(true);
      // Releasing a scrollbar snaps to the nearest child just as a drag end does; the EventTrigger
      // is added when the scrollbar has none.
      if (ScrollView.horizontalScrollbar != null) {
        var eventTrigger = ScrollView.horizontalScrollbar.GetComponent<EventTrigger>();
        if (eventTrigger == null) {
          eventTrigger = ScrollView.horizontalScrollbar.gameObject
                           .AddComponent<EventTrigger>();
        }
        if (eventTrigger != null) {
          var pointerUpEvent = new EventTrigger.Entry();
          pointerUpEvent.eventID = EventTriggerType.PointerUp;
          pointerUpEvent.callback.AddListener((eventData) => {
            SetTargetNearest();
          });
          eventTrigger.triggers.Add(pointerUpEvent);
        }
      }

      if (ScrollView.verticalScrollbar != null) {
        var eventTrigger = ScrollView.verticalScrollbar.GetComponent<EventTrigger>();
        if (eventTrigger == null) {
          eventTrigger = ScrollView.verticalScrollbar.gameObject
                           .AddComponent<EventTrigger>();
        }
        if (eventTrigger != null) {
          var pointerUpEvent = new EventTrigger.Entry();
          pointerUpEvent.eventID = EventTriggerType.PointerUp;
          pointerUpEvent.callback.AddListener((eventData) => {
            SetTargetNearest();
          });
          eventTrigger.triggers.Add(pointerUpEvent);
        }
      }
      // Keeps m_currentTransform and OnCenterChange in step with every scroll, whether it comes
      // from a drag, a snap or code.
      ScrollView.onValueChanged.AddListener(CheckNearestChange);
      if (m_bInertiaDisable) {
        if (ScrollView.inertia) {
          Debug.LogWarning("ScrollRectAdsorb: ScrollRect の Inertia を OFFにします");
          ScrollView.inertia = false;
        }
      }
      if (m_bOverrideMovementType) {
        ScrollView.movementType = m_overrideMovementType;
      }

      // Records which child each snap ends on, the basis of IsStraddleNow.
      m_onAdsorbEnd.AddListener((Transform _transform) => {
        m_lastAdsorbIdxTransform = _transform;
      });
    }

    /// 毎フレーム呼ばれる
    void LateUpdate() { m_bDraggingPrevFrame = m_bDragging; }

    /// 一番近いオブジェクトを調べて変更があれば通知する
    void CheckNearestChange(Vector2 position) {
      // A null centre leaves the current child unchanged and raises nothing.
      if (ScrollView.FindCenterObject(true) != null) {
        var centerObject = ScrollView.FindCenterObject(true);

        // If Initialize found no centre child, the first change passes null as the previous one.
        if (m_currentTransform != centerObject) {
          m_onCenterChange.Invoke(m_currentTransform, centerObject);
        }

        m_currentTransform = centerObject;
      }
    }

    /// ドラッグ操作の初期化時
    public void OnInitializePotentialDrag(PointerEventData eventData) {
      if (!ScrollView.vertical && !ScrollView.horizontal) {
        return;
      }
    }

    /// ドラッグ操作の開始時
    public void OnBeginDrag(PointerEventData eventData) {
      if (!ScrollView.vertical && !ScrollView.horizontal) {
        return;
      }
      m_bDragging = true;
      // A drag takes over from any running snap so the two don't move the content together.
      StopAdsorb();
    }

    /// ドラッグ操作の終了時
    public void OnEndDrag(PointerEventData eventData) {
      if (!ScrollView.vertical && !ScrollView.horizontal) {
        return;
      }
      m_bDragging = false;
      // In DRAG mode a release always snaps to the nearest child; in FLICK mode it does so only
      // when no snap is running, leaving a flick's chosen target in place. Both OnEndDrag and
      // OnPointerUp can run for one release, and a second SetTarget simply restarts the snap
      // toward the same child.
      if (m_operationMode == OperationMode.DRAG || (null == m_coAdsorb)) {
        SetTargetNearest();
      }
    }

    /// ポインターを離した時
    public void OnPointerUp(PointerEventData eventData) {
      if (!ScrollView.vertical && !ScrollView.horizontal) {
        return;
      }
      m_bDragging = false;
      if (m_operationMode == OperationMode.DRAG || (null == m_coAdsorb)) {
        SetTargetNearest();
      }
    }

    /// 吸着対象を設定
    public void SetTargetImmediate(Transform target) {
      StopAdsorb();
      m_currentTargetTransform = null;

      // Moves the content by the world-space gap between target and viewport, so the target's
      // pivot lands on the viewport's pivot with no animation.
      ScrollView.content.position = ScrollView.content.position -
                                    (target.position - ScrollView.viewport.position);

      // The end event reports whatever child is now found at the centre, which need not be the
      // target.
      Transform targetTransform = ScrollView.FindCenterObject(true);
      if (targetTransform != null) {
        // 吸着終了のコールバック呼び出し
        m_onAdsorbEnd.Invoke(targetTransform);
      }

      // Refreshes m_currentTransform at once instead of waiting for the scroll-change
      // notification.
      CheckNearestChange(ScrollView.normalizedPosition);
    }

    /// 吸着対象を設定
    public void SetTarget(Transform targetTransform) {
      // A new target replaces any running animation, and the replaced snap never raises its end
      // event.
      StopAdsorb();
      m_currentTargetTransform = targetTransform;

      // 吸着開始のコールバック呼び出し
      m_onAdsorbStart.Invoke(m_currentTargetTransform);

      if (m_adsorbCoordinate == AdsorbCoordinate.World) {
        // Each completion callback clears the handle and target before raising the end event, so
        // listeners already see IsAdsorbing return false.
        m_coAdsorb = StartCoroutine(ScrollView.CoStartScroll(
            targetTransform.position, m_absorbCurve, () => {
              m_currentTargetTransform = null;
              m_coAdsorb = null;
              Transform _transform = ScrollView.FindCenterObject(true);
              if (_transform != null) {
                // 吸着終了のコールバック呼び出し
                m_onAdsorbEnd.Invoke(_transform);
              }
            }));
      } else if (m_adsorbCoordinate == AdsorbCoordinate.Local) {
        m_coAdsorb = StartCoroutine(ScrollView.CoStartScrollLocal(
            targetTransform.position, m_absorbCurve, () => {
              m_currentTargetTransform = null;
              m_coAdsorb = null;
              Transform _transform = ScrollView.FindCenterObject(true);
              if (_transform != null) {
                // 吸着終了のコールバック呼び出し
                m_onAdsorbEnd.Invoke(_transform);
              }
            }));
      } else if (m_adsorbCoordinate == AdsorbCoordinate.Relative) {
        m_coAdsorb = StartCoroutine(ScrollView.CoStartScrollRelative(
                                    targetTransform, m_absorbCurve, () => {
              m_currentTargetTransform = null;
              m_coAdsorb = null;
              Transform _transform = ScrollView.FindCenterObject(true);
              if (_transform != null) {
                // 吸着終了のコールバック呼び出し
                m_onAdsorbEnd.Invoke(_transform);
              }
            }));
      }
    }

    /// 指定したインデックスのオブジェクトに吸着します
    /// 範囲外インデックスの場合は吸着を行いません
    public void SetTarget(int index) {
      // The index counts all children of content in sibling order, inactive ones included.
      if (index < 0 || ChildCount() <= index) {
        return;
      }
      // Asking again for the child already being snapped to leaves the running animation alone.
      if (m_currentTargetTransform == GetChild(index)) {
        return;
      }

      SetTarget(GetChild(index));
    }

    /// 子要素を取得
    public Transform[] GetChildren() {
      // A new array is built on each call, and GetChild and ChildCount each build one, so
      // SetTarget(int) walks the children several times.
      var children = new List<Transform>();
      foreach (Transform child in ScrollView.content) {
        children.Add(child);
      }
      return children.ToArray();
    }

    /// 子要素を取得
    public Transform[] GetChildrenWithoutNonActive() {
      var children = new List<Transform>();
      foreach (Transform child in ScrollView.content) {
        if (child.gameObject.activeSelf) {
          children.Add(child);
        }
      }
      return children.ToArray();
    }

    /// 特定の要素を取得
    public Transform GetChild(int index) { return GetChildren()[index]; }

    /// 子要素数を取得
    public int ChildCount() { return GetChildren().Length; }

    /// 有効な子要素数を取得
    public int ChildCountWithoutNonActive() { return GetChildrenWithoutNonActive().Length; }

    /// 指定した名前のオブジェクトに吸着します
    public void SetTarget(string name) {
      // Transform.Find searches only below content, by name or path.
      Transform child = ScrollView.content.Find(name);
      if (null == child) {
        return;
      }
      SetTarget(child);
    }

    /// 指定した方向の直前のオブジェクトを吸着します
    public void SetTargetPrev() {
      // In DRAG mode, a step is refused while the view sits between snapped children and a drag
      // was in progress on the previous frame.
      if (IsStraddleNow() && m_operationMode == OperationMode.DRAG && IsDraggingPrevFrame()) {
        return;
      }
      OnPrevSetTargetNextPrev?.Invoke(true);

      // Without a centre child there is no index to step from.
      if (m_currentTransform == null) {
        return;
      }
      // 無効化されてると認識されないため、有効無効を無視して適用
      int idx = m_currentTransform.GetSiblingIndex();
      // The sibling index counts inactive children too, and clamping makes the first child a
      // limit: at index 0, idx - 1 is -1, clamps to 0, and nothing happens.
      int retIdx = Mathf.Clamp(idx - 1, 0, ChildCount() - 1);
      if (retIdx != idx) {
        SetTarget(retIdx);
      }
    }

    /// 指定した方向の直後のオブジェクトを吸着します
    public void SetTargetNext() {
      if (IsStraddleNow() && m_operationMode == OperationMode.DRAG && IsDraggingPrevFrame()) {
        return;
      }
      OnPrevSetTargetNextPrev?.Invoke(false);

      if (m_currentTransform == null) {
        return;
      }
      int idx = m_currentTransform.GetSiblingIndex();
      // With five children and the current one at index 4, idx + 1 is 5, which clamps to 4, so no
      // snap starts.
      int retIdx = Mathf.Clamp(idx + 1, 0, ChildCount() - 1);
      if (retIdx != idx) {
        SetTarget(retIdx);
      }
    }

    /// 現在先頭のオブジェクトか
    public bool IsCurrentHead() {
      // Only active children count here, unlike the sibling index used for stepping; with none,
      // the current child is treated as both head and tail.
      var children = GetChildrenWithoutNonActive();
      if (children.Length == 0) {
        return true;
      }
      return (m_currentTransform == children[0]);
    }

    /// 現在末尾のオブジェクトか
    public bool IsCurrentTail() {
      var children = GetChildrenWithoutNonActive();
      if (children.Length == 0) {
        return true;
      }
      return (m_currentTransform == children[children.Length - 1]);
    }

    /// 現在のインデックスを取得
    public int GetCurrentIndex() {
      // Returns 0 when there is no current child, the same value as for the first child.
      if (m_currentTransform == null) {
        return 0;
      }
      return m_currentTransform.GetSiblingIndex();
    }

    /// 現在オブジェクトを取得
    public Transform GetCurrentTransform() { return m_currentTransform; }

    /// 吸着中か
    public bool IsAdsorbing() { return (m_coAdsorb != null); }

    /// ドラッグ中か
    public bool IsDragging() { return m_bDragging; }

    /// 前フレームでドラッグ中だったか
    public bool IsDraggingPrevFrame() { return m_bDraggingPrevFrame; }

    /// 吸着先を設定
    private void SetTargetNearest() {
      // Does nothing when no child is found at the centre.
      Transform targetTransform = ScrollView.FindCenterObject(true);
      if (targetTransform != null) {
        SetTarget(targetTransform);
      }
    }

    /// 吸着を止める
    private void StopAdsorb() {
      // Clears the target only when a snap was running.
      if (IsAdsorbing()) {
        StopCoroutine(m_coAdsorb);
        m_coAdsorb = null;
        m_currentTargetTransform = null;
      }
    }

    /// スクロールが跨がっているかをチェック
    private bool IsStraddleNow() { return m_currentTransform != m_lastAdsorbIdxTransform; }
  }
}

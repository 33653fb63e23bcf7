// Stand-in for UnityEngine.EventSystems.BaseInputModule and StandaloneInputModule (Unity UI): turns the nav axes and the Submit/Cancel buttons into move, submit and cancel events on the selected object.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }
        public abstract void Process();
    }

    public class StandaloneInputModule : BaseInputModule
    {
        [SerializeField] private string m_HorizontalAxis = "Horizontal";
        [SerializeField] private string m_VerticalAxis = "Vertical";
        [SerializeField] private string m_SubmitButton = "Submit";
        [SerializeField] private string m_CancelButton = "Cancel";
        /// <summary>
        /// No public property exposes the rate or the delay here, whereas Unity's
        /// StandaloneInputModule has inputActionsPerSecond and repeatDelay.
        /// </summary>
        [SerializeField] private float m_InputActionsPerSecond = 10f;
        [SerializeField] private float m_RepeatDelay = 0.5f;
        private float m_PrevActionTime;
        private Vector2 m_LastMoveVector;
        private int m_ConsecutiveMoveCount;

        public string horizontalAxis { get { return m_HorizontalAxis; } set { m_HorizontalAxis = value; } }
        public string verticalAxis { get { return m_VerticalAxis; } set { m_VerticalAxis = value; } }
        public string submitButton { get { return m_SubmitButton; } set { m_SubmitButton = value; } }
        public string cancelButton { get { return m_CancelButton; } set { m_CancelButton = value; } }

        public override void Process()
        {
            var es = eventSystem;
            if (es == null || es.currentSelectedGameObject == null) return;
            // The result of the update-selected event is not checked, so a handler that uses it
            // does not hold back the move and submit events as it does in Unity; mouse and touch
            // events are not sent at all.
            ExecuteEvents.Execute(es.currentSelectedGameObject, new BaseEventData(es), ExecuteEvents.updateSelectedHandler);
            if (!SendMove(es)) SendSubmit(es);
        }

        private Vector2 RawMove()
        {
            var move = new Vector2(Input.GetAxisRaw(m_HorizontalAxis), Input.GetAxisRaw(m_VerticalAxis));
            if (Input.GetButtonDown(m_HorizontalAxis)) move.x = Mathf.Sign(move.x) * (move.x != 0f ? 1f : 0f);
            if (Input.GetButtonDown(m_VerticalAxis)) move.y = Mathf.Sign(move.y) * (move.y != 0f ? 1f : 0f);
            return move;
        }

        // A move on a fresh press, then again after the repeat delay and at the action rate while held.
        private bool SendMove(EventSystem es)
        {
            float time = Time.unscaledTime;
            Vector2 move = RawMove();
            if (Mathf.Approximately(move.x, 0f) && Mathf.Approximately(move.y, 0f)) { m_ConsecutiveMoveCount = 0; return false; }
            bool similar = Vector2.Dot(move, m_LastMoveVector) > 0f;
            bool fresh = Input.GetButtonDown(m_HorizontalAxis) || Input.GetButtonDown(m_VerticalAxis) || !similar || m_ConsecutiveMoveCount == 0;
            if (!fresh)
            {
                float wait = m_ConsecutiveMoveCount == 1 ? m_RepeatDelay : 1f / m_InputActionsPerSecond;
                if (time <= m_PrevActionTime + wait) return false;
            }
            var data = new AxisEventData(es) { moveVector = move, moveDir = Direction(move.x, move.y, 0.6f) };
            if (data.moveDir != MoveDirection.None)
            {
                ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.moveHandler);
                if (!similar) m_ConsecutiveMoveCount = 0;
                m_ConsecutiveMoveCount++;
                m_PrevActionTime = time;
                m_LastMoveVector = move;
            }
            else m_ConsecutiveMoveCount = 0;
            return data.used;
        }

        private static MoveDirection Direction(float x, float y, float deadZone)
        {
            if (new Vector2(x, y).sqrMagnitude < deadZone * deadZone) return MoveDirection.None;
            if (Mathf.Abs(x) > Mathf.Abs(y)) return x > 0f ? MoveDirection.Right : MoveDirection.Left;
            return y > 0f ? MoveDirection.Up : MoveDirection.Down;
        }

        private void SendSubmit(EventSystem es)
        {
            var data = new BaseEventData(es);
            if (Input.GetButtonDown(m_SubmitButton)) ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.submitHandler);
            if (es.currentSelectedGameObject != null && Input.GetButtonDown(m_CancelButton)) ExecuteEvents.Execute(es.currentSelectedGameObject, data, ExecuteEvents.cancelHandler);
        }
    }
}

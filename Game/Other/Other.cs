/*
 * Player movement, the container opening animation and the loading screen. AutoMove stores a
 * target in Movement, whose Update steps toward it each frame and calls back once it is within the
 * given distance. Opening shows itself for a fixed time and then calls back, and Loading only
 * hides itself.
 */
using System;
using System.Collections;
using UnityEngine;
using Zenject;

namespace Other
{
    /// <summary>Walk the player to the target until within distance, at speed units a frame, then call back.</summary>
    public class AutoMove : Signal<Transform, float, float, Action, AutoMove> { }

    /// <summary>The player.</summary>
    public class Movement : MonoBehaviour
    {
        private Transform _target;
        private float _distance;
        private float _speed;
        private Action _onArrive;

        [Inject]
        private void Construct(AutoMove autoMove) => autoMove.Listen(OnAutoMove);

        /// <summary>
        /// A new request replaces any pending one, and the replaced callback is never called.
        /// </summary>
        private void OnAutoMove(Transform target, float distance, float speed, Action onArrive)
        {
            (_target, _distance, _speed, _onArrive) = (target, distance, speed, onArrive);
        }

        private void Update()
        {
            if (_target == null) return;
            var delta = _target.position - transform.position;
            var length = (float)Math.Sqrt(delta.sqrMagnitude);
            if (length > _distance)
            {
                // The step is capped so the player stops at the distance instead of passing it,
                // and speed is per frame, not scaled by frame time. At 10 units away with distance
                // 2 and speed 3, the player moves 3 units; at 4 away, it moves min(3, 2) = 2 and
                // lands exactly at 2.
                transform.position += delta * (Math.Min(_speed, length - _distance) / length);
                return;
            }
            // The target is cleared before the callback, so a callback that fires AutoMove again
            // keeps its new target.
            var onArrive = _onArrive;
            _target = null;
            onArrive?.Invoke();
        }
    }

    /// <summary>The opening animation of a container.</summary>
    public class Opening : MonoBehaviour
    {
        private const float Duration = 1f;

        public void Run(Action onEnd) => StartCoroutine(Play(onEnd));

        private IEnumerator Play(Action onEnd)
        {
            gameObject.SetActive(true);
            // Waits one second of scaled game time, then hides the object before calling onEnd.
            yield return new WaitForSeconds(Duration);
            gameObject.SetActive(false);
            onEnd();
        }
    }

    /// <summary>The loading screen.</summary>
    public class Loading : MonoBehaviour
    {
        public void Stop() => gameObject.SetActive(false);
    }
}

// Stand-in for Cinemachine (namespace Cinemachine): the brain follows the live virtual camera and blends to a new one over its default blend.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public interface ICinemachineCamera
    {
        string Name { get; }
        int Priority { get; set; }
        Transform Follow { get; set; }
        Transform LookAt { get; set; }
        bool IsValid { get; }
    }

    [Serializable]
    public struct CinemachineBlendDefinition
    {
        public enum Style { Cut, EaseInOut, EaseIn, EaseOut, HardIn, HardOut, Linear, Custom }

        public Style m_Style;
        public float m_Time;

        public CinemachineBlendDefinition(Style style, float time)
        {
            m_Style = style;
            m_Time = time;
        }

        public float BlendTime => m_Style == Style.Cut ? 0f : m_Time;

        /// <summary>The blend's weight of the new camera after this share of its time.</summary>
        internal float Weight(float t)
        {
            t = Mathf.Clamp01(t);
            switch (m_Style)
            {
                case Style.Linear:
                    return t;
                case Style.EaseIn:
                case Style.HardOut:
                    return t * t;
                case Style.EaseOut:
                case Style.HardIn:
                    return 1f - (1f - t) * (1f - t);
                default:
                    return t * t * (3f - 2f * t);
            }
        }
    }

    /// <summary>Virtual cameras in the order they were enabled; the brain picks the highest priority, the latest on a tie.</summary>
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour, ICinemachineCamera
    {
        internal static readonly List<CinemachineVirtualCameraBase> Enabled = new List<CinemachineVirtualCameraBase>();

        public int m_Priority = 10;

        public string Name => name;
        public int Priority { get => m_Priority; set => m_Priority = value; }
        public abstract Transform Follow { get; set; }
        public abstract Transform LookAt { get; set; }
        public bool IsValid => this != null;

        protected virtual void OnEnable()
        {
            Enabled.Remove(this);
            Enabled.Add(this);
        }

        protected virtual void OnDisable() => Enabled.Remove(this);

        public void MoveToTopOfPrioritySubqueue()
        {
            if (Enabled.Remove(this))
                Enabled.Add(this);
        }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        /// <summary>
        /// m_Follow and m_LookAt are only stored in this stub, and no virtual camera moves or turns
        /// toward them, unlike Cinemachine, whose body and aim stages track these targets each
        /// frame.
        /// </summary>
        public Transform m_Follow;
        public Transform m_LookAt;

        public override Transform Follow { get => m_Follow; set => m_Follow = value; }
        public override Transform LookAt { get => m_LookAt; set => m_LookAt = value; }
    }

    /// <summary>Each LateUpdate: takes the live camera; a change of camera starts a blend of m_DefaultBlend's time, during which IsBlending is true.</summary>
    public class CinemachineBrain : MonoBehaviour
    {
        public bool m_IgnoreTimeScale;
        public CinemachineBlendDefinition m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 2f);

        private CinemachineVirtualCameraBase _active;
        private CinemachineBlendDefinition _blend;
        private float _blendElapsed, _blendTime;
        private Vector3 _blendFrom;

        public ICinemachineCamera ActiveVirtualCamera => _active != null ? _active : null;
        public bool IsBlending => _active != null && _blendElapsed < _blendTime;

        public bool IsLive(ICinemachineCamera vcam) => vcam != null && ReferenceEquals(vcam, ActiveVirtualCamera);

        private void LateUpdate()
        {
            CinemachineVirtualCameraBase live = null;
            foreach (var vcam in CinemachineVirtualCameraBase.Enabled)
                if (vcam != null && vcam.isActiveAndEnabled && (live == null || vcam.m_Priority >= live.m_Priority))
                    live = vcam;
            if (live != _active)
            {
                bool blend = _active != null && live != null && m_DefaultBlend.BlendTime > 0f;
                _blendFrom = transform.position;
                _blend = m_DefaultBlend;
                _blendTime = blend ? m_DefaultBlend.BlendTime : 0f;
                _blendElapsed = 0f;
                _active = live;
            }
            else if (IsBlending)
                _blendElapsed += m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
            if (_active == null)
                return;
            // Only the live camera's position is copied to the brain's transform in this stub,
            // unlike Cinemachine, whose brain also applies the virtual camera's rotation and lens.
            Vector3 target = _active.transform.position;
            transform.position = IsBlending ? Vector3.LerpUnclamped(_blendFrom, target, _blend.Weight(_blendElapsed / _blendTime)) : target;
        }
    }
}

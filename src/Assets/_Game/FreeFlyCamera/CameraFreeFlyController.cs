/*
 * Drives a free-flying camera from a gamepad: the left stick pans, the right stick yaws and
 * pitches, and the triggers raise or lower it. Each control feeds a chain of small input
 * components wired with SetSource, where a raw stick or trigger reading passes through a dead
 * zone, a scale and a smoothing stage. The controller then hands the result to mover components
 * that change this object's transform. Every frame it first copies its inspector tuning into those
 * stages, then reads the end of each chain. On Start it parents the scene's CameraController under
 * itself and disables it, so the camera just follows this object.
 */
using System;
using Assets._Game.Actor;
using UnityEngine;
using UnityEngine.Assertions;

namespace Assets._Game.FreeFlyCamera
{
    public class CameraFreeFlyController : MonoBehaviour
    {
        private Panner panner;
        private Rotator rotator;
        private Elevator elevator;

        /// <summary>
        /// Last stage of each chain; Update only reads from these.
        /// </summary>
        private InputXY inputPan;
        private InputXY inputRot;
        private InputFloat inputElevate;

        /// <summary>
        /// Stage references kept so UpdateParams can push the inspector values into them every
        /// frame.
        /// </summary>
        private InputFloatSmoothy elevateSmoother;
        private InputFloatScale elevateScaler;
        private InputAxis triggers;

        private InputXYSmoothy rotSmoother;
        private InputXYScale rotScaler;
        private InputXYDeadZone rotDeadZone;
        private InputAnalogRight rightAnalog;

        private InputXYSmoothy panSmoother;
        private InputXYScale panScaler;
        private InputXYDeadZone panDeadZone;
        private InputAnalogLeft leftAnalog;

        /// <summary>
        /// Left-stick tuning: a deflection whose vector length is below leftDeadZone is dropped,
        /// the rest is multiplied by leftAmplify, then smoothed at rate leftSmooth.
        /// </summary>
        [Header("Left analog")][Range(0, 0.5f)]
        public float leftDeadZone = 0.1f;
        [Range(0, 2)]
        public float leftAmplify = 0.5f;
        [Range(1, 15)]
        public float leftSmooth = 3;

        /// <summary>
        /// Right-stick tuning; here the dead zone acts on each axis separately, because rotation
        /// reads GetX and GetY rather than GetXY.
        /// </summary>
        [Header("Right analog")][Range(0, 0.5f)]
        public float rightDeadZone = 0.15f;
        [Range(0, 5)]
        public float rightAmplify = 3;
        [Range(1, 15)]
        public float rightSmooth = 5;

        /// <summary>
        /// Triggers have no dead-zone stage; the RT minus LT value is only scaled and smoothed.
        /// </summary>
        [Header("Triggers")][Range(0, 0.5f)]
        public float trigAmplify = 0.1f;
        [Range(1, 15)]
        public float trigSmooth = 5;

        /// <summary>
        /// AddComponent runs each new component's Awake at once on an active object, so
        /// InputAnalogLeft and InputAnalogRight have their axes set and the movers have cached the
        /// transform before the first Update.
        /// </summary>
        private void Awake()
        {
            panner = this.AddComponent<RawPanner>();
            rotator = this.AddComponent<RawRotator>();
            elevator = this.AddComponent<RawElevator>();

            inputPan = BuildPannerInput();
            inputRot = BuildRotatorInput();
            inputElevate = BuildElevatorInput();
        }

        protected virtual void Start()
        {
            // Widens the camera controller's zoom range and turns off its limits before the camera
            // is handed over.
            Singleton<CameraController>.instance.minDistance = -3;
            Singleton<CameraController>.instance.maxDistance = 8;
            Singleton<CameraController>.instance.SetZoomProgress(0);
            Singleton<CameraController>.instance.LimitCamera = false;

            // Start runs after every Awake, so the chains exist by now. Parenting with identity
            // local values puts the camera exactly at this object's pose, and disabling the
            // controller stops it from moving the camera itself.
            var cc = FindObjectOfType<CameraController>();
            cc.enabled = false;
            cc.transform.parent = transform;
            cc.transform.localPosition = Vector3.zero;
            cc.transform.localScale = Vector3.one;
            cc.transform.localRotation = Quaternion.identity;
        }


        private void Update()
        {
            // Parameters are copied before reading, so inspector changes made in play mode take
            // effect in the same frame.
            UpdateParams();
            panner.PanLocalXZ(inputPan.GetXY());
            // Yaw and pitch read X and Y separately, and each getter of the smoother keeps its own
            // history, so they smooth independently of GetXY.
            rotator.RotateLocalXZ(inputRot.GetX());
            rotator.RotateLocalYZ(inputRot.GetY());

            elevator.Elevate(inputElevate.GetAxisValue());
        }

        private void UpdateParams()
        {
            panScaler.scale = leftAmplify;
            panDeadZone.deadZone = leftDeadZone;
            panSmoother.lerpValue = leftSmooth;

            rotScaler.scale = rightAmplify;
            rotDeadZone.deadZone = rightDeadZone;
            rotSmoother.lerpValue = rightSmooth;

            elevateScaler.scale = trigAmplify;
            elevateSmoother.lerpValue = trigSmooth;
        }

        private InputFloat BuildElevatorInput()
        {
            elevateSmoother = this.AddComponent<InputFloatSmoothy>();
            elevateScaler = this.AddComponent<InputFloatScale>();
            triggers = this.AddComponent<InputAxis>();
            // SetSource returns the stage just attached, so this builds smoother <- scaler <-
            // triggers; data flows the other way, trigger value scaled then smoothed. InputAxis is
            // not chainable, so the final return is null and is discarded.
            elevateSmoother.SetSource(elevateScaler).SetSource(triggers);
            return elevateSmoother;
        }

        private InputXY BuildRotatorInput()
        {
            rotSmoother = this.AddComponent<InputXYSmoothy>();
            rotScaler = this.AddComponent<InputXYScale>();
            rotDeadZone = this.AddComponent<InputXYDeadZone>();
            rightAnalog = this.AddComponent<InputAnalogRight>();
            // Builds smoother <- scaler <- dead zone <- right stick, so a reading is dead-zoned,
            // then scaled, then smoothed. Example with defaults: stick X 0.5 clears the 0.15 dead
            // zone, becomes 1.5 after scaling by 3, and the smoother moves toward 1.5.
            rotSmoother.SetSource(rotScaler).SetSource(rotDeadZone).SetSource(rightAnalog);

            return rotSmoother;

        }

        private InputXY BuildPannerInput()
        {
            panSmoother = this.AddComponent<InputXYSmoothy>();
            panScaler = this.AddComponent<InputXYScale>();
            panDeadZone = this.AddComponent<InputXYDeadZone>();
            leftAnalog = this.AddComponent<InputAnalogLeft>();
            // Same order as the rotation chain, but fed by the left stick, which InputAnalogLeft
            // reads with Y inverted.
            panSmoother.SetSource(panScaler).SetSource(panDeadZone).SetSource(leftAnalog);

            return panSmoother;

        }


        /// <summary>
        /// Every stage and mover goes on this controller's own GameObject, not on the camera.
        /// </summary>
        private T AddComponent<T>() where T : MonoBehaviour
        {
            return this.gameObject.AddComponent<T>();
        }
    }
}

namespace Assets._Game.FreeFlyCamera
{
    public class DeadZoneFilter
    {
        /// <summary>
        /// Radial dead zone that compares squared length with squared threshold to avoid a square
        /// root. Example: (0.06, 0.08) has length 0.1, so with deadZone 0.15 it becomes zero;
        /// inputs at or over the threshold pass through unscaled.
        /// </summary>
        public static Vector2 DeadZone(Vector2 value, float deadZone)
        {
            var actualDeadZone = deadZone*deadZone;
            if (value.sqrMagnitude < actualDeadZone)
                return Vector2.zero;
            return value;
        }

        /// <summary>
        /// Per-axis version: zeroes a value whose absolute size is below deadZone and keeps it
        /// unchanged otherwise; a deadZone of 0 passes everything.
        /// </summary>
        internal static float DeadZone(float value, float deadZone)
        {
            if (Mathf.Abs(value) < deadZone)
                return 0;
            return value;
        }
    }

    abstract class Elevator : MonoBehaviour
    {
        public abstract void Elevate(float value);
    }

    abstract class InputXY : MonoBehaviour, IInput
    {

        public abstract Vector2 GetXY();
        public abstract float GetX();
        public abstract float GetY();
    }

    abstract class InputFloat : MonoBehaviour, IInput
    {
        public abstract float GetAxisValue();
    }

    class InputFloatSmoothy : InputFloat, IInput, IInputChainable
    {
        private InputFloat inputFloat;

        public float lerpValue = 0.1f;
        private float lastValue;

        public override float GetAxisValue()
        {
            // Mathf.Lerp clamps its factor to 0..1, so each call moves deltaTime*lerpValue of the
            // way toward the source value. Example: lerpValue 5 at 0.02 s per frame gives 0.1, so
            // a steady 1 read from 0 gives 0.1, then 0.19; once the factor reaches 1 the output
            // jumps straight to the source.
            return (lastValue = Mathf.Lerp(lastValue, inputFloat.GetAxisValue(), Time.deltaTime * lerpValue));
        }

        #region Implementation of IInputChainable

        /// <summary>
        /// Keeps the source only if it is an InputFloat; otherwise the field becomes null and
        /// GetAxisValue throws. Returns the source as IInputChainable so another SetSource can be
        /// chained onto it, or null when the source ends the chain.
        /// </summary>
        public IInputChainable SetSource(IInput input)
        {
            inputFloat = input as InputFloat;
            return inputFloat as IInputChainable;
        }

        #endregion
    }

    class InputFloatScale : InputFloat, IInput, IInputChainable
    {
        private InputFloat inputFloat;

        public float scale = 0.1f;

        public override float GetAxisValue()
        {
            return (inputFloat.GetAxisValue() * scale);
        }

        #region Implementation of IInputChainable

        public IInputChainable SetSource(IInput input)
        {
            inputFloat = input as InputFloat;
            return inputFloat as IInputChainable;
        }

        #endregion
    }


    class InputXYSmoothy : InputXY, IInput, IInputChainable
    {
        private InputXY inputXY;


        /// <summary>
        /// Defaults to 0, which holds the output at its last value; CameraFreeFlyController
        /// overwrites it every frame.
        /// </summary>
        public float lerpValue;

        /// <summary>
        /// Separate history per getter, so GetX, GetY and GetXY on one instance give three
        /// independently smoothed values.
        /// </summary>
        private float lastX;
        private float lastY;
        private Vector2 lastXY;


        public override float GetX()
        {
            return lastX = Mathf.Lerp(lastX, inputXY.GetX(), Time.deltaTime * lerpValue);
        }

        public override Vector2 GetXY()
        {
            return lastXY = Vector2.Lerp(lastXY, inputXY.GetXY(), Time.deltaTime * lerpValue);
        }

        public override float GetY()
        {
            return lastY = Mathf.Lerp(lastY, inputXY.GetY(), Time.deltaTime * lerpValue);
        }

        #region Implementation of IInputChainable

        public IInputChainable SetSource(IInput input)
        {
            inputXY = input as InputXY;
            return inputXY as IInputChainable;
        }

        #endregion
    }



    class InputXYScale : InputXY, IInput, IInputChainable
    {
        private InputXY inputXY;


        public float scale = 0.1f;

        public override float GetX()
        {
            return (inputXY.GetX() * scale);
        }

        public override Vector2 GetXY()
        {
            return (inputXY.GetXY() * scale);
        }

        public override float GetY()
        {
            return (inputXY.GetY() * scale);
        }

        #region Implementation of IInputChainable

        public IInputChainable SetSource(IInput input)
        {
            inputXY = input as InputXY;
            return inputXY as IInputChainable;
        }

        #endregion
    }



    class InputXYDeadZone : InputXY, IInput, IInputChainable
    {
        private InputXY inputXY;


        public float deadZone = 0.1f;

        /// <summary>
        /// GetX and GetY use the per-axis filter while GetXY uses the radial one. Example: with
        /// deadZone 0.12, (0.1, 0.1) has length 0.141 and passes GetXY, yet each axis is zeroed
        /// here.
        /// </summary>
        public override float GetX()
        {
            return (DeadZoneFilter.DeadZone(inputXY.GetX(), deadZone));
        }

        public override Vector2 GetXY()
        {
            return (DeadZoneFilter.DeadZone(inputXY.GetXY(), deadZone));
        }

        public override float GetY()
        {
            return (DeadZoneFilter.DeadZone(inputXY.GetY(), deadZone));
        }

        #region Implementation of IInputChainable

        public IInputChainable SetSource(IInput input)
        {
            inputXY = input as InputXY;
            return inputXY as IInputChainable;
        }

        #endregion
    }

    abstract class Panner : MonoBehaviour
    {
        public abstract void PanLocalXZ(Vector2 vector2);
    }

    class RawElevator : Elevator
    {
        private Transform _transform;

        protected virtual void Awake()
        {
            _transform = gameObject.transform;
        }

        public override void Elevate(float value)
        {
            // Moves along world up regardless of orientation; the value is added once per call
            // without time scaling.
            _transform.position += Vector3.up*value;
        }
    }

    class RawPanner : Panner
    {
        private Transform _transform;

        protected virtual void Awake()
        {
            _transform = gameObject.transform;
        }

        public override void PanLocalXZ(Vector2 vector2)
        {
            // Rotating the vector by the object's rotation makes panning follow where the camera
            // faces; the result is added in world space.
            _transform.position += ( _transform.rotation * vector2.ToVec3xz());
        }
    }

    abstract class Rotator : MonoBehaviour
    {
        public abstract void RotateLocalXZ(float value);
        public abstract void RotateLocalYZ(float value);
    }

    class RotatorDeadZone : Rotator
    {
        [SerializeField] private Rotator rotator;
        [SerializeField] private float deadZone;

        /// <summary>
        /// Applies the per-axis dead zone before forwarding to the wrapped Rotator; both fields
        /// come from the inspector.
        /// </summary>
        public override void RotateLocalXZ(float value)
        {
            rotator.RotateLocalXZ(DeadZoneFilter.DeadZone(value, deadZone));
        }

        public override void RotateLocalYZ(float value)
        {
            rotator.RotateLocalYZ(DeadZoneFilter.DeadZone(value, deadZone));
        }
    }

    class RawRotator : Rotator
    {
        private Transform _transform;

        protected virtual void Awake()
        {
            _transform = gameObject.transform;
        }

        public override void RotateLocalXZ(float value)
        {
            // Yaw turns around world up so the horizon stays level, while pitch below turns around
            // the object's own right axis.
            _transform.Rotate(Vector3.up, value, Space.World);
        }

        public override void RotateLocalYZ(float value)
        {
            _transform.Rotate(Vector3.right, value, Space.Self);
        }
    }

    class InputAxis : InputFloat
    {
        public PadController.ControllerAnalogs positiveAxis = PadController.ControllerAnalogs.RT;
        public PadController.ControllerAnalogs negativeAxis = PadController.ControllerAnalogs.LT;


        public override float GetAxisValue()
        {
            // Positive trigger minus negative trigger, so pressing both equally gives 0 and LT
            // alone gives a negative value.
            float result = Singleton<InputManager>.instance.padController.getAnalog(positiveAxis);
            result -= Singleton<InputManager>.instance.padController.getAnalog(negativeAxis);
            return result;
        }
    }

    class InputAnalog : InputXY
    {
        public PadController.ControllerAnalogs xInput;
        public bool invertX = false;
        public PadController.ControllerAnalogs yInput = PadController.ControllerAnalogs.LEFTY;
        public bool invertY = false;

        public override Vector2 GetXY()
        {
            var vec2 = Singleton<InputManager>.instance.padController.getAnalogVec2(xInput, yInput);
            // Inversion only flips the sign of the chosen axis after reading.
            if (invertX)
                vec2.x *= -1;
            if (invertY)
                vec2.y *= -1;
            return vec2;
        }

        public override float GetX()
        {
            float x = Singleton<InputManager>.instance.padController.getAnalog(xInput);
            if (invertX)
                x *= -1;
            return x;
        }

        public override float GetY()
        {
            float y = Singleton<InputManager>.instance.padController.getAnalog(yInput);
            if (invertY)
                y *= -1;
            return y;
        }
    }

    class InputAnalogLeft : InputAnalog
    {
        protected virtual void Awake()
        {
            xInput = PadController.ControllerAnalogs.LEFTX;
            yInput = PadController.ControllerAnalogs.LEFTY;
            // Y is inverted for the left stick only; the right stick keeps the raw sign.
            invertY = true;
        }
    }

    class InputAnalogRight : InputAnalog
    {
        protected virtual void Awake()
        {
            xInput = PadController.ControllerAnalogs.RIGHTX;
            yInput = PadController.ControllerAnalogs.RIGHTY;
        }
    }
}

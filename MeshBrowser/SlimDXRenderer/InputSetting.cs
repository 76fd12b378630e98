/*
 * Translates mouse, keyboard and controller input into edits of the shared scene and model state
 * held by the SceneManager and ModuleManager singletons; the class itself keeps no fields. The
 * constructor registers every handler with the InputManager singleton, so nothing responds to
 * input until an instance exists. Mouse handlers get integer deltas and divide them by fixed
 * constants. Controller handlers also multiply by Sensitivity / 100, read again on each call.
 * Key-held handlers scale by their elapsed-time argument, and modifier keys are read from Keystate
 * at call time to choose between variants.
 */
using System;
using SlimDX;
using SlimDX.DirectInput;
using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Managers;

namespace MeshBrowser.SlimDXRenderer
{
    public class InputSetting
    {
        public InputSetting()
        {
            // Each call binds one handler to a mouse button, key or controller combination. K is
            // bound twice, as a controller move action and as a roll action, so that key drives
            // both object rotation and roll/zoom.
            Singleton<InputManager>.Instance.AddMouseClickAction(MouseObject.Left, MousePick);
            Singleton<InputManager>.Instance.AddMouseMoveButAction(MouseObject.Left, RotateCamera);
            Singleton<InputManager>.Instance.AddMouseMoveButAction(MouseObject.Right, MoveObject);
            Singleton<InputManager>.Instance.AddMouseMoveButAction(MouseObject.Middle, MoveCamera);
            Singleton<InputManager>.Instance.AddMouseMoveKeyAction(Key.L, RotateLight);
            Singleton<InputManager>.Instance.AddMouseMoveAction(ZoomCamera);
            Singleton<InputManager>.Instance.AddKeyClickAction(Key.Comma, PreviousObject);
            Singleton<InputManager>.Instance.AddKeyClickAction(Key.Period, NextObject);
            Singleton<InputManager>.Instance.AddKeyClickAction(Key.G, CursorPick);
            Singleton<InputManager>.Instance.AddKeyIsPressedAction(Key.W, MoveCameraForward);
            Singleton<InputManager>.Instance.AddKeyIsPressedAction(Key.S, MoveCameraBackward);
            Singleton<InputManager>.Instance.AddKeyIsPressedAction(Key.A, MoveCameraLeft);
            Singleton<InputManager>.Instance.AddKeyIsPressedAction(Key.D, MoveCameraRight);
            Singleton<InputManager>.Instance.AddKeyIsPressedAction(Key.E, MoveCameraUp);
            Singleton<InputManager>.Instance.AddKeyIsPressedAction(Key.Q, MoveCameraDown);
            Singleton<InputManager>.Instance.AddKeyIsPressedAction(Key.R, CameraZoomIn);
            Singleton<InputManager>.Instance.AddKeyIsPressedAction(Key.T, CameraZoomOut);
            Singleton<InputManager>.Instance.AddControllerMoveKeyAction(Key.K, RotateObjectController);
            Singleton<InputManager>.Instance.AddControllerMoveKeyAction(Key.J, RotateLightController);
            Singleton<InputManager>.Instance.AddControllerMoveKeyAction(Key.H, MoveCursor);
            Singleton<InputManager>.Instance.AddControllerMoveKeyAction(Key.F, MoveObjectController);
            Singleton<InputManager>.Instance.AddControllerRollKeyAction(Key.K, RollCameraController);
        }

        public void MousePick()
        {
            // Picking runs only when the pick mode is not PickType.NONE; otherwise the click does
            // nothing.
            if (Singleton<ModuleManager>.Instance.Pick != PickType.NONE)
                Singleton<ModuleManager>.Instance.Picking();
        }

        public void CursorPick()
        {
            // Uses the same pick-mode gate as MousePick. MoveCursor calls this after every cursor
            // step, so cursor picking follows the cursor.
            if (Singleton<ModuleManager>.Instance.Pick != PickType.NONE)
                Singleton<ModuleManager>.Instance.CursorPicking();
        }

        public void RotateCamera(int mousex, int mousey, int mousez)
        {
            // No sensitivity applies here; a 25-pixel drag gives a rotation of 2.5.
            Singleton<SceneManager>.Instance.Camera.Rotate(mousex / 10f, mousey / 10f, 0);
        }

        public void RotateCameraController(float x, float y, float z)
        {
            // Sensitivity is used as a percentage: 100 gives factor 1, 50 gives 0.5.
            float sense = Singleton<ModuleManager>.Instance.Rendersetting.Sensitivity / 100f;
            Singleton<SceneManager>.Instance.Camera.Rotate(sense * x / 2f, -sense * y / 2f, 0);
        }

        public void RotateObjectController(float x, float y, float z)
        {
            float sense = Singleton<ModuleManager>.Instance.Rendersetting.Sensitivity / 100f;
            // The axes are the camera's, so the model turns relative to the view rather than its
            // own axes. With sense 1 and x = 50, the angle about the camera Y axis is -0.5.
            Singleton<ModuleManager>.Instance.MeshGroup.Rotate(Singleton<SceneManager>.Instance.Camera.YAxis, -sense * x / 100f);
            Singleton<ModuleManager>.Instance.MeshGroup.Rotate(Singleton<SceneManager>.Instance.Camera.XAxis, sense * y / 100f);
        }

        public void RollCameraController(float rollDiff, float heightDiff)
        {
            float sense = Singleton<ModuleManager>.Instance.Rendersetting.Sensitivity / 100f;
            // Roll turns the mesh group about the camera Z axis, while heightDiff zooms the
            // camera. With sense 1 and heightDiff 20, Zoom receives -2.
            Singleton<ModuleManager>.Instance.MeshGroup.Rotate(Singleton<SceneManager>.Instance.Camera.ZAxis, sense * rollDiff);
            Singleton<SceneManager>.Instance.Camera.Zoom(-sense * heightDiff / 10f);
        }

        public void MoveCamera(int mousex, int mousey, int mousez)
        {
            // With LeftShift held, vertical mouse motion feeds the third Move component instead of
            // the second.
            if (Singleton<InputManager>.Instance.Keystate.IsPressed(Key.LeftShift))
                Singleton<SceneManager>.Instance.Camera.Move(mousex / 10f, 0, mousey / 10f);
            else
                Singleton<SceneManager>.Instance.Camera.Move(mousex / 10f, mousey / 10f, 0);
        }

        public void ZoomCamera(int mousex, int mousey, int mousez)
        {
            // Shift makes zoom four times coarser: mousez 120 gives -4.8 instead of -1.2.
            if (Singleton<InputManager>.Instance.Keystate.IsPressed(Key.LeftShift))
            {
                Singleton<SceneManager>.Instance.Camera.Zoom(-mousez / 25f);
            }
            else
            {
                Singleton<SceneManager>.Instance.Camera.Zoom(-mousez / 100f);
            }
        }

        public void MoveObject(int mousex, int mousey, int mousez)
        {
            // A 50-pixel drag becomes 0.5 before it is applied.
            float dx = mousex / 100f;
            float dy = mousey / 100f;
            Vector3 direction = Vector3.Zero;
            // The modifier checks are ordered. Shift wins over Control, and Control wins over Alt,
            // so the Alt rotate branch runs only when neither Shift nor Control is held.
            if (Singleton<InputManager>.Instance.Keystate.IsPressed(Key.LeftShift))
            {
                // moving around plane XZ
                direction = Singleton<SceneManager>.Instance.Camera.XAxis * dx;
                direction += Singleton<SceneManager>.Instance.Camera.ZAxis * dy;
            }
            else if (Singleton<InputManager>.Instance.Keystate.IsPressed(Key.LeftControl))
            {
                // scaling
                if (Singleton<InputManager>.Instance.Keystate.IsPressed(Key.LeftAlt))
                {
                    // Control+Alt scales uniformly by dy. The translation set below still applies
                    // in the same call.
                    Singleton<ModuleManager>.Instance.MeshGroup.Scaling(dy, dy, dy);
                }
                // This vector is built from raw components, not from camera axes, and dy is
                // negated.
                direction = new Vector3(dx, -dy, 0);
            }
            else if (Singleton<InputManager>.Instance.Keystate.IsPressed(Key.LeftAlt))
            {
                // rotating around object pivot
                Singleton<ModuleManager>.Instance.MeshGroup.Rotate(Singleton<SceneManager>.Instance.Camera.YAxis, -dx / 5f);
                // In this branch direction stays Vector3.Zero, so the Move call below passes a
                // zero vector.
                Singleton<ModuleManager>.Instance.MeshGroup.Rotate(Singleton<SceneManager>.Instance.Camera.XAxis, -dy / 5f);
            }
            else
            {
                // moving around plane XY
                direction = Singleton<SceneManager>.Instance.Camera.XAxis * dx;
                // dy is subtracted, so vertical mouse motion moves the mesh against the camera Y
                // axis.
                direction -= Singleton<SceneManager>.Instance.Camera.YAxis * dy;
            }
            // Move runs after every branch, including the rotate branch.
            Singleton<ModuleManager>.Instance.MeshGroup.Move(direction);
        }

        public void MoveObjectController(float x, float y, float z)
        {
            // Each axis is divided by 60 before sensitivity is applied. For example, x = 30
            // with sense 1 moves 0.5 along camera X.
            Vector3 direction = Singleton<SceneManager>.Instance.Camera.XAxis * x / 60f;
            direction += Singleton<SceneManager>.Instance.Camera.YAxis * y / 60f;
            direction -= Singleton<SceneManager>.Instance.Camera.ZAxis * z / 60f;
            float sense = Singleton<ModuleManager>.Instance.Rendersetting.Sensitivity / 100f;
            Singleton<ModuleManager>.Instance.MeshGroup.Move(direction * sense);
        }

        public void MoveCameraController(float x, float y, float z)
        {
            float sense = Singleton<ModuleManager>.Instance.Rendersetting.Sensitivity / 100f;
            // The divisor is 3, and the y and z inputs are negated.
            Singleton<SceneManager>.Instance.Camera.Move(sense * x / 3f, -sense * y / 3f, -sense * z / 3f);
        }

        public void MoveCursor(float x, float y, float z)
        {
            // Offsets are mapped into camera axes below, with z subtracted along the camera Z
            // axis.
            float dx = x / 100f;
            float dy = y / 100f;
            float dz = z / 100f;

            Vector3 direction = Singleton<SceneManager>.Instance.Camera.XAxis * dx;
            direction += Singleton<SceneManager>.Instance.Camera.YAxis * dy;
            direction -= Singleton<SceneManager>.Instance.Camera.ZAxis * dz;
            float sense = Singleton<ModuleManager>.Instance.Rendersetting.Sensitivity / 100f;
            // The cursor group and CursorLight move by the same vector so the light stays with the
            // cursor. The pick is then redone at the new position.
            Singleton<ModuleManager>.Instance.CursorGroup.Move(direction * sense);
            Singleton<SceneManager>.Instance.CursorLight.Position += direction * sense;
            CursorPick();
        }

        public void PreviousObject()
        {
            // The index only steps by one here; this method does no bounds check.
            Singleton<ModuleManager>.Instance.CurrentMesh -= 1;
        }

        public void NextObject()
        {
            Singleton<ModuleManager>.Instance.CurrentMesh += 1;
        }

        public void RotateLight(int mousex, int mousey, int mousez)
        {
            // Pitch and yaw are recovered from the current direction. Asin needs Y in [-1, 1],
            // which holds because the rebuilt vector below always has unit length. Example:
            // direction (1,0,0) gives pitch 0 and yaw 0; mousex 157 then gives yaw 1.57 and a new
            // direction of about (0,0,1).
            float pitch = (float)Math.Asin(Singleton<SceneManager>.Instance.Light.Direction.Y);
            float yaw = (float)Math.Atan2(Singleton<SceneManager>.Instance.Light.Direction.Z, Singleton<SceneManager>.Instance.Light.Direction.X);

            pitch += mousey / 100f;
            yaw += mousex / 100f;

            // The length is 1 because cos²p(cos²y + sin²y) + sin²p = 1. Pitch is not clamped, but
            // the next call re-derives it through Asin, which folds it back into [-π/2, π/2].
            Singleton<SceneManager>.Instance.Light.Direction = new Vector3((float)(Math.Cos(yaw) * Math.Cos(pitch)), (float)(Math.Sin(pitch)), (float)(Math.Sin(yaw) * Math.Cos(pitch)));
        }

        public void RotateLightController(float x, float y, float z)
        {
            float pitch = (float)Math.Asin(Singleton<SceneManager>.Instance.Light.Direction.Y);
            float yaw = (float)Math.Atan2(Singleton<SceneManager>.Instance.Light.Direction.Z, Singleton<SceneManager>.Instance.Light.Direction.X);
            float sense = Singleton<ModuleManager>.Instance.Rendersetting.Sensitivity / 100f;
            // Unlike RotateLight, pitch is decreased by positive y, and sensitivity is applied.
            pitch -= sense * y / 100f;
            yaw += sense * x / 100f;

            Singleton<SceneManager>.Instance.Light.Direction = new Vector3((float)(Math.Cos(yaw) * Math.Cos(pitch)), (float)(Math.Sin(pitch)), (float)(Math.Sin(yaw) * Math.Cos(pitch)));
        }

        public void MoveCameraForward(double time)
        {
            // Movement is time / 10 per call, so time 16 moves 1.6; forward is negative Z.
            Singleton<SceneManager>.Instance.Camera.Move(0, 0, (float)(-time / 10));
        }

        public void MoveCameraBackward(double time)
        {
            Singleton<SceneManager>.Instance.Camera.Move(0, 0, (float)(time / 10));
        }

        public void MoveCameraLeft(double time)
        {
            // Left is positive X and right is negative X in Move's coordinates.
            Singleton<SceneManager>.Instance.Camera.Move((float)(time / 10), 0, 0);
        }

        public void MoveCameraRight(double time)
        {
            Singleton<SceneManager>.Instance.Camera.Move((float)(-time / 10), 0, 0);
        }

        public void MoveCameraUp(double time)
        {
            Singleton<SceneManager>.Instance.Camera.Move(0, (float)(time / 10), 0);
        }

        public void MoveCameraDown(double time)
        {
            Singleton<SceneManager>.Instance.Camera.Move(0, (float)(-time / 10), 0);
        }

        public void CameraZoomIn(double time)
        {
            // Zoom uses a divisor of 100, ten times finer than the key-held movement. R passes a
            // negative value, the same sign mouse-wheel zoom gives for positive mousez.
            Singleton<SceneManager>.Instance.Camera.Zoom((float)(-time / 100));
        }

        public void CameraZoomOut(double time)
        {
            Singleton<SceneManager>.Instance.Camera.Zoom((float)(time / 100));
        }
    }
}

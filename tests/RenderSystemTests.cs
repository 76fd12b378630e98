using System;
using System.IO;
using SlimDX;
using SlimDXRenderSystem.Core;
using SlimDXRenderSystem.Managers;
using Xunit;

namespace MeshBrowser.Tests
{
    public class RenderSystemTests
    {
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).Length() < 1e-4f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void CameraAxesFollowLookAt()
        {
            Camera camera = new Camera("test");
            camera.LookAt(new Vector3(0, 0, -10), Vector3.Zero, Vector3.UnitY);
            AssertNear(Vector3.UnitX, camera.XAxis);
            AssertNear(Vector3.UnitY, camera.YAxis);
            AssertNear(Vector3.UnitZ, camera.ZAxis);
            AssertNear(new Vector3(0, 0, -10), camera.Position);
            // The origin lies straight ahead, ten units away.
            AssertNear(new Vector3(0, 0, 10), Vector3.TransformCoordinate(Vector3.Zero, camera.ViewMatrix));
        }

        [Fact]
        public void CameraMovesRotatesAndZooms()
        {
            Camera camera = new Camera("test");
            camera.Perspective(45, 1, 0.1f, 100);
            camera.LookAt(new Vector3(0, 0, -10), Vector3.Zero, Vector3.UnitY);

            // A: +x is left; W: -z is forward; E: +y is up.
            camera.Move(1, 0, 0);
            AssertNear(new Vector3(-1, 0, -10), camera.Position);
            camera.Move(0, 0, -2);
            AssertNear(new Vector3(-1, 0, -8), camera.Position);
            camera.Move(0, 3, 0);
            AssertNear(new Vector3(-1, 3, -8), camera.Position);

            // Turning about the target keeps the distance and the target ahead.
            camera.LookAt(new Vector3(0, 0, -10), Vector3.Zero, Vector3.UnitY);
            camera.Rotate(90, 0, 0);
            Assert.Equal(10f, camera.Position.Length(), 3);
            Assert.Equal(0f, camera.Position.Z, 3);
            AssertNear(Vector3.Normalize(-camera.Position), camera.ZAxis);

            // A negative zoom narrows the view, so the picture grows; ResetZoom undoes it.
            float m11 = camera.ProjectionMatrix.M11;
            camera.Zoom(-10);
            Assert.True(camera.ProjectionMatrix.M11 > m11);
            camera.ResetZoom();
            Assert.Equal(m11, camera.ProjectionMatrix.M11, 5);
        }

        [Fact]
        public void CameraPositionSavedIsRestored()
        {
            Camera camera = new Camera("test");
            camera.Perspective(45, 1.5f, 0.1f, 100);
            camera.LookAt(new Vector3(1, 2, -10), new Vector3(0, 1, 0), Vector3.UnitY);
            camera.Zoom(-5);
            Matrix view = camera.ViewMatrix;
            Matrix projection = camera.ProjectionMatrix;
            string file = Path.GetTempFileName();
            try
            {
                camera.SavePosition(file);
                camera.Rotate(30, 20, 0);
                camera.Move(1, 1, 1);
                camera.ResetZoom();
                camera.LoadPosition(file);
            }
            finally
            {
                File.Delete(file);
            }
            Assert.Equal(view, camera.ViewMatrix);
            Assert.Equal(projection, camera.ProjectionMatrix);
        }

        [Fact]
        public void GroupMovesAndRotatesItsMatrix()
        {
            Group group = new Group("test");
            group.Move(new Vector3(1, 2, 3));
            group.Move(new Vector3(1, 0, 0));
            AssertNear(new Vector3(2, 2, 3), Vector3.TransformCoordinate(Vector3.Zero, group.Transform));
            group.MoveTo(0, 0, 5);
            AssertNear(new Vector3(0, 0, 5), Vector3.TransformCoordinate(Vector3.Zero, group.Transform));

            // Rotation comes before the translation.
            group.Rotate(Vector3.UnitZ, (float)Math.PI / 2);
            AssertNear(new Vector3(0, 1, 5), Vector3.TransformCoordinate(Vector3.UnitX, group.Transform));
            group.Scaling(1, 1, 1);
            AssertNear(new Vector3(0, 2, 5), Vector3.TransformCoordinate(Vector3.UnitX, group.Transform));
        }

        [Fact]
        public void SceneManagerBuildsObjectsGroupsAndLights()
        {
            SceneManager scene = SceneManager.Instance;
            scene.Initialize();
            Object3D obj = scene.CreateObject("SceneTestMesh");
            Assert.Same(obj, scene.GetObject("SceneTestMesh"));
            Assert.Null(scene.CreateObject("SceneTestMesh"));
            Assert.Equal("Undefined", obj.Group.Name);

            // An object belongs to one group at a time.
            Group first = scene.CreateGroup("SceneTestFirst", null);
            Group second = scene.CreateGroup("SceneTestSecond", first);
            Assert.Null(scene.CreateGroup("SceneTestFirst", null));
            first.AddObject(obj);
            Assert.Same(first, obj.Group);
            Assert.False(scene.SceneGroups["Undefined"].Objects.ContainsKey("SceneTestMesh"));
            second.AddObject(obj);
            Assert.Same(second, obj.Group);
            Assert.Equal(0, first.NumberOfObjects);
            Assert.Equal(1, second.NumberOfObjects);

            Light cursor = scene.CreateLight("Cursor");
            Assert.Same(cursor, scene.CursorLight);
            Assert.NotSame(cursor, scene.Light);
            Assert.Same(cursor, scene.CreateLight("Cursor"));
        }
    }
}

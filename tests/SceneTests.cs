/*
 * Checks the AxisRotation component, both on a submitted scene object run by the object manager
 * and on a bare scene entity that the test drives directly.
 */
using Indiefreaks.Xna.Core;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using SynapseGaming.LightingSystem.Core;
using SynapseGaming.LightingSystem.Rendering;
using TheTraverse.GameComponents.Objects;
using Xunit;

namespace TheTraverse.Tests
{
    public class SceneTests
    {
        private class Marker : ISceneEntity
        {
            public Matrix World { get; set; } = Matrix.Identity;
        }

        [Fact]
        public void AnAxisRotationOfHalfATurnASecondTurnsASubmittedObjectsMeshesHalfATurnInASecond()
        {
            var game = GameRun.AtMainMenu();
            // Automatic is needed here, because the object manager updates only automatic objects.
            var spinner = new SceneObject(game.Content.Load<Model>("Meshes/Starships/testship"), "Spinner") { UpdateType = UpdateType.Automatic };
            spinner.AddComponent(new AxisRotation { RotationSpeed = 0.5f });
            Application.SunBurn.ObjectManager.Submit(spinner);

            game.Play(1f);

            // Half a turn maps the nose point (0, 0, −2) to (0, 0, 2); the object's World stays at
            // identity, so the rotation lands on the mesh transform.
            Vector3 nose = Vector3.Transform(new Vector3(0f, 0f, -2f), spinner.RenderableMeshes[0].MeshToObject);
            Assert.Equal(0f, nose.X, 3);
            Assert.Equal(2f, nose.Z, 3);
            Assert.Equal(Matrix.Identity, spinner.World);
        }

        [Fact]
        public void AnAxisRotationTurnsTheWorldOfAnEntityThatIsNotASceneObject()
        {
            var marker = new Marker();
            // A quarter turn about Y in one second turns Forward from −Z to −X, even though the
            // axis given has a length of 2.
            var rotation = new AxisRotation { RotationSpeed = 0.25f, RotationAxis = new Vector3(0f, 2f, 0f) };
            rotation.Attach(marker);

            rotation.OnUpdate(new GameTime(System.TimeSpan.FromSeconds(1), System.TimeSpan.FromSeconds(1)));

            Assert.Equal(-1f, marker.World.Forward.X, 4);
            Assert.Equal(0f, marker.World.Forward.Z, 4);
        }
    }
}

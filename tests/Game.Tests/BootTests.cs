/*
 * Checks that an object carrying the app and scene launcher loads the login scene on its own
 * within two engine frames, recording each loaded scene's name through SceneManager.sceneLoaded.
 */
using System.Collections.Generic;
using System.Reflection;
using JALDALIX;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void TheAppStartsItselfAndLoadsLoginScene()
        {
            Engine.Clear();
            var loaded = new List<string>();
            UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (scene, mode) => loaded.Add(scene.name);
            SceneManager.sceneLoaded += onLoaded;
            try
            {
                var boot = new GameObject("App");
                // The object stays inactive while its components are added and the launcher's
                // private baseApp field is set by reflection, so the launcher already has it when
                // the object is switched on.
                boot.SetActive(false);
                var app = boot.AddComponent<JALDALIXApp>();
                var launcher = boot.AddComponent<SceneLauncher>();
                typeof(SceneLauncher).GetField("baseApp", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(launcher, app);
                boot.SetActive(true);

                Engine.Frame();
                Engine.Frame();

                // The list must hold exactly one name, so any extra or repeated scene load fails
                // the test.
                Assert.Equal(new[] { "LoginScene" }, loaded);
            }
            finally
            {
                // The handler is removed and the engine cleared even on failure, so the next test
                // starts without this listener or these objects.
                SceneManager.sceneLoaded -= onLoaded;
                Engine.Clear();
            }
        }
    }
}

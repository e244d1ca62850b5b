/*
 * The app setup fills BaseApp's hooks: it disables multi-touch, registers singleton scene and
 * touch services, and starts by loading the login scene.
 */
using Core;
using UnityEngine;

namespace JALDALIX
{
    public class JALDALIXApp : BaseApp
    {
        protected override void ConfigApp()
        {
            Input.multiTouchEnabled = false;
        }

        protected override void SetAllServices()
        {
            AddService<SceneService>(Singleton<SceneService>.Instance);
            AddService<TouchService>(Singleton<TouchService>.Instance);
        }

        protected override void StartApp()
        {
            // This relies on SceneService having been registered in SetAllServices.
            Get<SceneService>().LoadScene("LoginScene");
        }
    }
}

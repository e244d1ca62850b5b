/*
 * Wraps SceneManager.LoadScene, which loads the named scene in single mode.
 */
using UnityEngine.SceneManagement;

namespace Core
{
    public class SceneService
    {
        public void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}

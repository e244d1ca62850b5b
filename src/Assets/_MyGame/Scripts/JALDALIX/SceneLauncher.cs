/*
 * On Start, this asks the serialized BaseApp reference to load the game.
 */
using Core;
using UnityEngine;

namespace JALDALIX
{
    public class SceneLauncher : AppMono
    {
        [SerializeField] private BaseApp baseApp;

        private void Start()
        {
            baseApp.LoadGame();
        }
    }
}

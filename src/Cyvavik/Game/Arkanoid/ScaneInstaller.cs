/*
 * Binds the scene's LevelController as a single, eagerly created instance in the scene container,
 * so scene objects can have it injected.
 */
using UnityEngine;
using Zenject;

namespace Cyvavik.Game.Arkanoid
{
    public class ScaneInstaller : MonoInstaller
    {
        [SerializeField] private LevelController _levelController;
        [Inject] private NetworkManager _networkManager;

        public override void InstallBindings()
        {
            Container.Bind<LevelController>().FromComponentInHierarchy(_levelController).AsSingle().NonLazy();
        }
    }
}

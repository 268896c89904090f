/*
 * Binds the NetworkManager and the KCP transport from the scene hierarchy as single, eagerly
 * created instances. Injected fields, such as those in RoomController and LevelController, then
 * receive them.
 */
using kcp2k;
using UnityEngine;
using Zenject;

namespace Cyvavik.Game.Arkanoid
{
    public class ProjectInstaller : MonoInstaller
    {
        [SerializeField] private NetworkManager _networkManager;
        [SerializeField] private KcpTransport _kcpTransport;

        public override void InstallBindings()
        {
            Container.Bind<NetworkManager>().FromComponentInHierarchy(_networkManager).AsSingle().NonLazy();
            Container.Bind<KcpTransport>().FromComponentInHierarchy(_kcpTransport).AsSingle().NonLazy();
        }
    }
}

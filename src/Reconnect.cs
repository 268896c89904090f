using Cyvavik.Game.Arkanoid;
using UnityEngine;
using Zenject;

/// <summary>
/// On start, asks the injected NetworkManager to load the scene named in _name.
/// </summary>
public class Reconnect : MonoBehaviour
{
    [SerializeField, Inject] private NetworkManager _networkManager;
    [SerializeField] private string _name;

    void Start()
    {
        _networkManager.LoadScene(_name);
    }
}

/*
 * Drives the connection menu. Start loads the saved MenuField, copies its address, port and name
 * into the input fields and shows the machine's IPv4 address. Each setter writes one input back
 * into MenuField and saves it, SetPort also sets the transport port, and the other buttons forward
 * to NetworkManager.
 */
using JetBrains.Annotations;
using Mirror;
using System.Net;
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using Zenject;


namespace Cyvavik.Game.Arkanoid
{
    public class RoomController : MonoBehaviour
    {
        [Inject] public NetworkManager _networkManager;
        [Inject] public kcp2k.KcpTransport _kcpTransport;
        [SerializeField] private MenuField _menuField;
        [SerializeField] private string fileName;
        [SerializeField] private string path;
        [SerializeField] private PlayerInfo _playerInfo;

        [SerializeField] private Field _field;

        [System.Serializable]
        public struct Field
        {
            public TMP_Text IpAdress;
            public Game game;
            public Settings settings;
            [System.Serializable]
            public struct Game
            {
                public TMP_InputField IpAdress;
                public TMP_InputField PortAdress;
            }
            [System.Serializable]
            public struct Settings
            {
                public Player player;
                [System.Serializable]
                public struct Player
                {
                    public TMP_InputField Name;
                }
            }
        }

        private void Start()
        {
            JSONController.Load(_menuField, path, fileName);

            SetIpAdress();

            // An input is filled only when it is assigned and its text is not null, so an input
            // left unassigned in the inspector is skipped.
            if (_field.game.IpAdress?.text != null)
                _field.game.IpAdress.text = _menuField.field.game.IpAdress;
            if (_field.game.PortAdress?.text != null)
                _field.game.PortAdress.text = _menuField.field.game.PortAdress;
            if (_field.settings.player.Name?.text != null)
                _field.settings.player.Name.text = _menuField.field.settings.player.Name;
        }

        public void SetIpAdress()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            // Each IPv4 address overwrites the label, so the last one listed is shown. With no
            // IPv4 address the label keeps its current text.
            foreach(var adress in host.AddressList)
            {
                if(adress.AddressFamily == AddressFamily.InterNetwork && _field.IpAdress != null) 
                    _field.IpAdress.text = adress.ToString();
            }
        }

        public void Create() => _networkManager.Create();

        public void SetAdress()
        {
            _menuField.field.game.IpAdress = _field.game.IpAdress.text;
            JSONController.Save(_menuField, path, fileName);
        }

        public void SetPort()
        {
            // When parsing fails, TryParse writes 0 into the port. For example, "70000" exceeds
            // the ushort range and gives port 0, while the raw text is still saved.
            ushort.TryParse(_field.game.PortAdress.text, out _kcpTransport.port);
            _menuField.field.game.PortAdress = _field.game.PortAdress.text;
            JSONController.Save(_menuField, path, fileName);
        }

        /// <summary>
        /// This uses the address typed in the input, not the saved MenuField value.
        /// NetworkManager.Connect ignores a blank address.
        /// </summary>
        public void Connect() => _networkManager.Connect(_field.game.IpAdress.text);
        public void SetPlayerName()
        {
            // The PlayerInfo setter saves the profile itself; the menu copy is saved separately
            // below.
            _playerInfo.Name = _field.settings.player.Name.text;
            _menuField.field.settings.player.Name = _field.settings.player.Name.text;
            JSONController.Save(_menuField, path, fileName);
        }
        public void Disconnect() => _networkManager.Disconnect();
        public void Exit() => Application.Quit();
    }
}

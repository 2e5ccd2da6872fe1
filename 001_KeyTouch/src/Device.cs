using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Braroren.KeyTouch
{
    /// <summary>
    /// Classe définissant un device (appareil physique) contrôlable par le touchpanel
    /// </summary>
    /// <remarks>
    /// Une instance de device ne représente pas un device physique mais virtuel car il regroupe un ensemble de parameters, d'indicators, d'images, de textes
    /// </remarks>
    public class Device : IComparable<Device>, IDisposable
    {
        /// <summary>
        /// Indique si on a déjà reçu au moins une fois l'état actuel du device
        /// </summary>
        private bool _stateChangedAtLeastOnce = false;

        /// <summary>
        /// Gives the device state changed at least once.
        /// </summary>
        public bool stateChangedAtLeastOnce
        {
            get
            {
                return _stateChangedAtLeastOnce;
            }
        }
        
        /// <summary>
        /// Défini dans la base des configurations la position du device dans le config.xml
        /// </summary>
        private int _devicePosition;

        [method: MethodImpl(MethodImplOptions.Synchronized)]
        public event EventHandler<StateChangedEventArgs> StateChanged = null;

        /// <summary>
        /// Défini dans la base des configurations la position du device dans le config.xml
        /// </summary>
        public int DevicePosition
        {
            get
            {
                return _devicePosition;
            }
            set
            {
                if (value != _devicePosition)
                {
                    _devicePosition = value;
                }
            }
        }

        /// <summary>
        /// Sauvegarde le nouvel emplacement du device
        /// </summary>
        /// <param name="newDevicePosition"></param>
        public void SaveDevicePosition(int newDevicePosition)
        {
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(_devicePosition, "deviceposition", newDevicePosition.ToString());
            _devicePosition = newDevicePosition;
        }

        /// <summary>
        /// Défini dans la base des configurations des appareils physiques l'identifiant du device
        /// </summary>
        private int _deviceId;

        /// <summary>
        /// Défini dans la base des configurations des appareils physiques l'identifiant du device
        /// </summary>
        public int DeviceId
        {
            get
            {
                return _deviceId;
            }
            set
            {
                if (value != _deviceId)
                {
                    _deviceId = value;
                }
            }
        }

        /// <summary>
        /// Nom usuel du device
        /// </summary>
        private string _name;

        /// <summary>
        /// Nom usuel du device
        /// </summary>

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (value != _name)
                {
                    _name = value;
                }
            }
        }

        /// <summary>
        /// Sauvegarde le nouveau nom d'un device
        /// </summary>
        /// <param name="newDeviceName"></param>
        public void SaveDeviceName(string newDeviceName)
        {
            _name = newDeviceName;
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(_devicePosition, "name", newDeviceName);
        }

        /// <summary>
        /// Description saisie par l'utilisateur
        /// </summary>
        private string _description;

        /// <summary>
        /// Description saisie par l'utilisateur
        /// </summary>
        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (value != _description)
                {
                    _description = value;
                }
            }
        }

        /// <summary>
        /// Sauvegarde la nouvelle description du device
        /// </summary>
        /// <param name="newDeviceDescription"></param>
        public void SaveDeviceDescription(string newDeviceDescription)
        {
            _description = newDeviceDescription;
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(_devicePosition, "description", newDeviceDescription);
        }

        /// <summary>
        /// Caractéristiques des devices
        /// </summary>
        private DeviceDescriptor _descriptor;

        /// <summary>
        /// Caractéristiques des devices
        /// </summary>
        public DeviceDescriptor Descriptor
        {
            get
            {
                return _descriptor;
            }
            set
            {
                if (((_descriptor == value)) == false)
                {
                    _descriptor = value;
                }
            }
        }

        /// <summary>
        /// Sauvegarde le nouveau descriptor du device
        /// </summary>
        /// <param name="newDescriptor"></param>
        public void SaveDeviceDescriptor(DeviceDescriptor newDescriptor)
        {
            _descriptor = newDescriptor;
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(_devicePosition, "category", newDescriptor.CategoryName);
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(_devicePosition, "type", newDescriptor.TypeName);
        }

        /// <summary>
        /// Image sélectionnée par l'utilisateur pour représenter le device
        /// </summary>
        private string _image;

        /// <summary>
        /// Image sélectionnée par l'utilisateur pour représenter le device
        /// </summary>
        public string Image
        {
            get
            {
                return _image;
            }
            set
            {
                if (value != _image)
                {
                    _image = value;
                }
            }
        }

        /// <summary>
        /// Sauvegarde la nouvelle image
        /// </summary>
        /// <param name="newImage"></param>
        public void SaveDeviceImage(string newImage)
        {
            _image = newImage;
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(_devicePosition, "image", newImage);
        }

        /// <summary>
        /// Dictionnaire des paramètres garnis par l'utilisateur en fonction de leurs noms
        /// </summary>
        private Dictionary<string, string> _parametersValues;

        /// <summary>
        /// Dictionnaire des paramètres garnis par l'utilisateur en fonction de leurs noms
        /// </summary>
        public Dictionary<string, string> ParametersValues
        {
            get
            {
                return _parametersValues;
            }
            set
            {
                if (((_parametersValues == value)) == false)
                {
                    _parametersValues = value;
                }
            }
        }

        /// <summary>
        /// Dictionnaire des indicateurs à garnir en fonction des autres KeyTouch ou à l'aide de l'API, en fonction de leurs noms
        /// </summary>
        private Dictionary<string, string> _indicatorsValues;

        /// <summary>
        /// Dictionnaire des indicateurs à garnir en fonction des autres KeyTouch ou à l'aide de l'API, en fonction de leurs noms
        /// </summary>
        public Dictionary<string, string> IndicatorsValues
        {
            get
            {
                return _indicatorsValues;
            }
            set
            {
                if (((_indicatorsValues == value)) == false)
                {
                    _indicatorsValues = value;
                }
            }
        }

        /// <summary>
        /// Indique si le device doit être réinitialisé à la fermeture de KeyTouch
        /// </summary>
        private bool _wakeUp;

        /// <summary>
        /// Indique si le device doit être réinitialisé à la fermeture de KeyTouch
        /// </summary>
        public bool WakeUp
        {
            get
            {
                return _wakeUp;
            }
            set
            {
                if (value != _wakeUp)
                {
                    _wakeUp = value;
                }
            }
        }

        /// <summary>
        /// Sauvegarde la nouvelle valeur de réinitialisation
        /// </summary>
        /// <param name="newWakeUp"></param>
        public void SaveDeviceImage(bool newWakeUp)
        {
            _wakeUp = newWakeUp;
            KeyTouchApplication.UserSettings.SaveDisplayConfiguration(_devicePosition, "wakeup", newWakeUp.ToString());
        }

        /// <summary>
        /// Liste des listener prévenus lors d'un changement d'état du device
        /// </summary>
        private List<IStateListener> _stateListeners = new List<IStateListener>();

        /// <summary>
        /// Constructeur de la classe "Device" par défaut
        /// </summary>
        public Device()
        {
            _indicatorsValues = new Dictionary<string, string>();
            _parametersValues = new Dictionary<string, string>();
        }

        /// <summary>
        /// Constructeur de la classe "Device"
        /// </summary>
        public Device(DeviceDescriptor descriptor)
        {
            _descriptor = descriptor;
            _indicatorsValues = new Dictionary<string, string>();
            foreach (IndicatorDescriptor disc in descriptor.Indicators)
            {
                if (_indicatorsValues.ContainsKey(disc.DpName) == false)
                {
                    _indicatorsValues.Add(disc.DpName, disc.DefaultValue);
                }
            }

            _parametersValues = new Dictionary<string, string>();
            foreach (ParameterDescriptor pd in descriptor.Parameters)
            {
                if ((pd as ListParameterKNXDescriptor) is null)
                {
                    _parametersValues.Add(pd.Index, pd.DefaultValue);
                }
            }
        }

        /// <summary>
        /// Constructeur de la classe "Device"
        /// </summary>
        public Device(int devicePosition, int deviceId, string name, string description, string image, bool wakeUp, DeviceDescriptor descriptor) : this(descriptor)
        {
            _devicePosition = devicePosition;
            _deviceId = deviceId;
            _name = name;
            _description = description;
            _image = image;
            _wakeUp = wakeUp;
        }

        /// <summary>
        /// Constructeur de la classe "Device" 
        /// </summary>
        public Device(int devicePosition, int deviceId, string name, string description, string image, bool wakeUp, DeviceDescriptor descriptor, Dictionary<string, string> indicatorsValues, Dictionary<string, string> parametersValues)
        {
            _devicePosition = devicePosition;
            _descriptor = descriptor;
            _deviceId = deviceId;
            _name = name;
            _description = description;
            _image = image;
            _wakeUp = wakeUp;
            _indicatorsValues = indicatorsValues;
            _parametersValues = parametersValues;
        }

        /// <summary>
        /// Fonction permettant de déclencher un évènement "StateChanged" en fonction de son identifiant
        /// </summary>
        public void OnStateChanged(string indicatorName, string currentValue)
        {
            var handler = StateChanged;
            StateChangedEventArgs e = new StateChangedEventArgs(indicatorName, currentValue);
            if (handler != null)
            {
                handler(this, e);
            }
            _stateChangedAtLeastOnce = true;

            // Ne pas gérer les autres indicateurs pour les heating
            if ((_descriptor.CategoryName.ToLower() == "heating") && (e.IndicatorName == "DP_TEMP_ROOM") || ((_descriptor.CategoryName.ToLower() != "heating") && _descriptor.TypeName.ToLower() != "weather") || ((_descriptor.TypeName.ToLower() == "weather") && e.IndicatorName == "DP_TEMP_X")) 
            {
                fireStateListeners(e);
            }
        }

        /// <summary>
        /// Permet à un IStateListener de se mettre en écoute vis à vis de ce device pour caputrer tout changement d'état
        /// </summary>
        public void addStateListener(IStateListener listener)
        {
            if (_stateListeners.Contains(listener))
            {
                return;
            }
            _stateListeners.Add(listener);
        }

        /// <summary>
        /// Permet à un IStateListener d'arrêter l'écoute vis à vis de l'état de ce device
        /// </summary>
        public void removeStateListener(IStateListener listener)
        {
            if (_stateListeners.Contains(listener))
            {
                _stateListeners.Remove(listener);
            }
        }

        /// <summary>
        /// Prévient ce évènement tous les IStateListener enregistrés
        /// </summary>
        private void fireStateListeners(StateChangedEventArgs scea)
        {
            foreach (IStateListener listener in _stateListeners)
            {
                listener.stateChanged(this, scea);
            }
        }

        /// <summary>
        /// Méthode CompareTo() pour avoir la possibilité d'utiliser la méthode Sort()
        /// </summary>
        public int CompareTo(Device other)
        {
            return DeviceId.CompareTo(other.DeviceId);
        }

        /// <summary>
        /// Interface utilisée pour réagir suite à un changement d'état de l'appareil
        /// </summary>
        public interface IStateListener
        {
            void stateChanged(Device device, StateChangedEventArgs scea);
        }

        #region IDisposable Support

        public void Dispose()
        {
            StateChanged = null;
        }

        #endregion
    }
}

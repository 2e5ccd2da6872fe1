/*
 * Serializable record of an icon header: identifier, data-point name, icon and value, all kept as
 * strings. Each setter stores the new value only when it differs from the current one.
 */
using System;

namespace Braroren.KeyTouch
{
    [Serializable()]
    public class IconHeaderDescriptor
    {
		#region "Attributs"
		private string _id;
		private string _dpName;
		private string _icon;
        private string _value;
		#endregion

		#region "Propriétés"
		public string Id {
			get { return _id; }
			set {
				if ((value != _id)) {
					_id = value;
				}
			}
		}
		public string DpName {
			get { return _dpName; }
			set {
				if ((value != _dpName)) {
					_dpName = value;
				}
			}
		}
		public string Icon {
			get { return _icon; }
			set {
				if ((value != _icon)) {
					_icon = value;
				}
			}
		}
        public string Value
        {
            get { return _value; }
            set
            {
                 if ((value != _value))
                 {
                     _value = value;
                 }
            }
        }

		#endregion
	}
}

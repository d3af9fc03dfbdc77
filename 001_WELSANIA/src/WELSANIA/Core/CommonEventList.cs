/*
 * Collects event-name strings used with EventManager, each property returning a fixed literal.
 * GamepadDetector triggers InputDeviceChanged, and ControlsImage and InputDependObj listen for it.
 */
namespace WELSANIA.Core
{
    public  static class CommonEventList
    {
        /// <summary>
        /// Unlike the other entries, this value differs from the property name, so listeners must
        /// use the property and not the name's text.
        /// </summary>
        public static string InputDeviceChanged
        {
            get { return "input_device:changed";}
        }
        public static string HideConfirmer {
            get { return "HideConfirmer";}
        }
        public static string ShowConfirmer {
            get { return "ShowConfirmer";}
        }
        
        public static string ItemsChanged => "ItemsChanged";
        
        public static string ReloadAfterDeath {
            get { return "ReloadAfterDeath";}
        }

        public static string BeforeSave { get { return "BeforeSave";}}
        
        public static string Autosave { get { return "Autosave";}}
        public static string SaveCheckPoint { get { return "SaveCheckPoint";}}
        
        public static string AfterStorageLoad {get { return "AfterStorageLoad";}}

        public static string OpenMap {
            get { return "OpenMap"; }
        }
        
        public static string SkillBuy
        {
            get { return "SkillBuy"; }
        }
    }
}

using CyneRel.View;
using Utils;

namespace CyneRel.Helper
{
    /// <summary>
    /// Values are explicit from 0 to 7. AdvancedDark has value 0, so it is the default for an unset
    /// theme.
    /// </summary>
    public enum ThemeType
    { 
        AdvancedDark = 0,               //Deep glowing blue
        Dark = 1,                       //Black style
        Light = 2,                      //White style
        SystemDark = 3,                 //Pure Black style
        SkyBlue = 4,                    //SkyBlue style
        Pink = 5,                       //Pink style
        GrassGreen = 6,                 //GrassGreen style
        Coffee = 7                      //Coffee style
    }
}

using System;
using Irrlicht.GUI;
using Irrlicht.Scene;
using Irrlicht.Core;
using Irrlicht.Video;

namespace Rescue.Engine
{
    /// <summary>
    /// Static somewhat constant class to define an environment for an Irrlicht 3D Simulator
    /// </summary>
    public static class Options
    {
        /// <summary>   
        /// Type of the graphics driver used (Hardware Accelerated)
        /// </summary>                    
        private static DriverType driverType = DriverType.DIRECT3D9;

        /// <summary>
        /// Run in a windowed mode?
        /// </summary>
        private static bool isWindowed = true;

        /// <summary>   
        /// Screen resolution width.
        /// </summary>               
        private static int screenWidth = 800;

        /// <summary>                               
        /// Screen resolution height.
        /// </summary>   
        private static int screenHeight = 600;

        /// <summary>
        /// Collision ellipsoid size for the camera or characters, in scene units.
        /// </summary>
        public static Vector3D EllipsoidRadius = new Vector3D(0.4f, 0.3f, 0.4f);
        public static Vector3D EllipsoidTranslation = new Vector3D(0, 4.5f, 0);
        /// <summary>
        /// Gravity points down the Y axis and is given per second.
        /// </summary>
        public static Vector3D GravityPerSecond = new Vector3D(0, -0.08f, 0);

        /// <summary>
        /// Light strength used by the scene.
        /// </summary>
        public static float LightIntensity = 100;

        /// <summary>
        /// Zero turns off sliding on slopes in collision response.
        /// </summary>
        public static float SlidingValue = 0f;
        public static bool OfficersCollide = true;

        /// <summary>
        /// Default title for the run window.
        /// </summary>
        public static string DisplayFormTitle { get; private set; }

        /// <summary>      
        /// Desired frame rate.
        /// </summary>
       public static int DesiredFrameRate { get; private set; }

        /// <summary>    
        /// Depth of color buffer used (default: 32)
        /// </summary>
        private static int colorDepth = 32;

        /// <summary>  
        /// Enable the Stencil buffer on the hardware?
        /// </summary>
        private static bool stencilBufferOn = true;

        /// <summary>  
        /// If the driver is Hardware Accelerated, this allows the
        /// program to synchronize frame rate with monitor refresh rate.
        /// </summary>
        private static bool synchronizingFrameRate = true;

        /// <summary>             
        /// Enable AntiAliasing effect?
        /// </summary>
        private static bool antiAliasing = true;

        /// <summary>                                                                   
        /// The background color of the 3D Simulation default full alpha (0) with RGB (100,100,100).
        /// </summary>   
        private static Color backgroundColor = new Color(0, 100, 100, 100);

        /// <summary>
        /// Graphics default start position
        /// </summary>
        public static Vector3D StartPosition = new Vector3D(120.73572f, 18.437254f, -142.09541f);
        /// <summary>
        /// Camera movement and rotation speed.
        /// </summary>
        public static float CameraMoveSpeed = 30, CameraRotateSpeed = 50;

        /// <summary>
        /// Debug drawing of waypoint data; all off by default.
        /// </summary>
        public static bool DrawWaypointsLines = false, DrawWaypointNodes = false, DrawWaypointTrackers = false;

        /// <summary>
        /// Largest distance at which an interaction is allowed, in scene units.
        /// </summary>
        public static float InteractionDistance = 20;

        /// <summary>
        /// Each building level can be hidden on its own.
        /// </summary>
        public static bool DrawRoof = true, Draw1stFloor = true, Draw2ndFloor = true;

        /// <summary>
        /// Static Constructor
        /// </summary>
        static Options()
        {
            // Set in the static constructor, so they are ready before first use; the private
            // setters keep them read-only outside.
            DisplayFormTitle = "Rescue";
            DesiredFrameRate = 60;
        }

        /// <summary>
        /// Gets the type of the driver used.
        /// </summary>
        /// <value>
        /// The type of the driver.
        /// </value>
        public static DriverType DriverType
        {
            get 
            {
                return driverType;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance should be desplayed in "windowed" mode.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is windowed; otherwise, <c>false</c>.
        /// </value>
        public static bool IsWindowed
        {
            get 
            {
                return isWindowed;
            }
            set
            {
                isWindowed = value;
            }
        }

        /// <summary>
        /// Gets or sets the width of the screen resolution.
        /// </summary>
        /// <value>
        /// The width of the screen.
        /// </value>
        public static int ScreenWidth
        {
            get
            {
                return screenWidth;
            }
            // Changes only matter if made before the device is created with these values.
            set
            {
                screenWidth = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the screen resolution desired.
        /// </summary>
        /// <value>
        /// The height of the screen.
        /// </value>
        public static int ScreenHeight
        {
            get
            {
                return screenHeight;
            }
            set
            {
                screenHeight = value;
            }
        }

        /// <summary>
        /// Gets the depth of the color used for the 3D buffers.
        /// </summary>
        /// <value>
        /// The color depth.
        /// </value>
        public static int ColorDepth
        {
            get
            {
                return colorDepth;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [stencil buffer is on or off].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [stencil buffer on]; otherwise, <c>false</c>.
        /// </value>
        public static bool StencilBufferOn
        {
            get
            {
                return stencilBufferOn;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [synchronizing frame rate].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [synchronizing frame rate]; otherwise, <c>false</c>.
        /// </value>
        public static bool SynchronizingFrameRate
        {
            get
            {
                return synchronizingFrameRate;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [anti aliasing].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [anti aliasing]; otherwise, <c>false</c>.
        /// </value>
        public static bool AntiAliasing
        {
            get
            {
                return antiAliasing;
            }
        }

        /// <summary>
        /// Gets the color of the background.
        /// </summary>
        /// <value>
        /// The color of the background.
        /// </value>
        public static Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }
        }
    }
}

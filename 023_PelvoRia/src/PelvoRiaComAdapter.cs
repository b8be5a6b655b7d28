using System.Reflection;
using System.Runtime.InteropServices;

using UnitDriverBase;

using UnitDriversInterfaces;

using PelvoRia;

namespace PelvoRia
{
   /// <summary>
   /// PelvoRiaComAdapter class.
   /// Creates an instance of the Pelvivo driver implementation, passing a reference to itself, so that the driver's
   /// connection interface pointer can ultimately point at this adapter.
   /// This class is a direct peg for the native driver, and all the ComVisible implementation is available for customer configuration
   /// exposure to the camera host, which is the typically number one consumer of this API.
   /// </summary>
   [ComVisible(true)]
   [Guid("80ed705d-edb9-4737-ba66-a72ba25db242")]
   [ComSourceInterfaces(typeof(IUnitDriverEvents))]
   [ClassInterface(ClassInterfaceType.None)]
   [ComDefaultInterface(typeof(IUnitDriver))]
   [Obfuscation(Exclude = true, ApplyToMembers = true, StripAfterObfuscation = true)]
   public class PelvoRiaComAdapter : UnitDriverComAdapter
   {
      /// <summary>
      /// The adapter passes itself to the driver so driver callbacks are raised as COM events on
      /// this object.
      /// </summary>
      public PelvoRiaComAdapter()
         : base(new PelvoRia())
      {
         m_driver.Init(this, m_dispatcherQueue);
      }
   }
}

using UnityEngine;


namespace InControl
{
    // @cond nodoc
	public class OuyaEverywhereDeviceManager : InputDeviceManager
	{
		bool[] deviceConnected = new bool[4];


		public OuyaEverywhereDeviceManager() : base()
		{
			for (var i = 0; i < 4; i++)
			{
				devices.Add( new OuyaEverywhereDevice( i ) );
			}
		}


#if UNITY_ANDROID
		public override void Update( ulong updateTick, float deltaTime )
		{
			for (var i = 0; i < 4; i++)
			{
				var device = devices[i] as OuyaEverywhereDevice;

				if (device.IsConnected != deviceConnected[i])
				{
					if (device.IsConnected)
					{
						device.BeforeAttach();
						InputManager.AttachDevice( device );
					}
					else
					{
						InputManager.DetachDevice( device );
					}

					deviceConnected[i] = device.IsConnected;
				}
			}
		}

		#region Singleton

		public static new void Enable()
		{
		}
		#endregion
#endif
    }
    // @endcond
}

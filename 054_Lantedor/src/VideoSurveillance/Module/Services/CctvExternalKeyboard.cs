using System;
using System.Threading;
using System.Windows.Threading;
using Lantedor.Platform.Windows.Internal.Extension;
using Lantedor.ServiceModel.Publishing;
using Lantedor.Synergis.Common.Enumerations;
using Lantedor.Synergis.Common.Interfaces.Joystick;
using Lantedor.VideoSurveillance.Interfaces.Services;
using Lantedor.VideoSurveillance.KeyboardProtocols.Protocols;

namespace Lantedor.VideoSurveillance.Module.Services
{
    /// <summary>
    /// Bridges a CCTV keyboard protocol, running its calls on a dispatcher thread.
    /// </summary>
    public class CctvExternalKeyboard : LantedorService, ICctvKeyboardBridge
    {
        #region Events
        /// <summary>
        /// Occurs when [bad matrix command received].
        /// </summary>
        #pragma warning disable 67, 108, 114
        public event EventHandler<KeyboardDataEventArgs> BadMatrixCommandReceived;
        /// <summary>
        /// Occurs when [bad PTZ command received].
        /// </summary>
        public event EventHandler<KeyboardDataEventArgs> BadPtzCommandReceived;
        /// <summary>
        /// Occurs when [command data received].
        /// </summary>
        public event EventHandler<KeyboardDataEventArgs> CommandDataReceived;
        /// <summary>
        /// Occurs when [disconnected].
        /// </summary>
        public event EventHandler Disconnected;
        /// <summary>
        /// Occurs when [id validation requested].
        /// </summary>
        public event EventHandler<KeyboardIdValidationEventArgs> IdValidationRequested;
        /// <summary>
        /// Occurs when [matrix command received].
        /// </summary>
        public event EventHandler<KeyboardMatrixCommandReceivedEventArgs> MatrixCommandReceived;
        /// <summary>
        /// Occurs when [PTZ command received].
        /// </summary>
        public event EventHandler<KeyboardPtzCommandReceivedEventArgs> PtzCommandReceived;
        #pragma warning restore 67, 108, 114
        #endregion
        #region Attributes

        /// <summary>
        /// Set only by the constructors and fixed for the object's lifetime.
        /// </summary>
        private readonly bool m_isExternal;
        private ICctvKeyboardClientService m_cctvKeyboardClientService;
        private Dispatcher m_dispatcher;

        /// <summary>
        /// Read and written only inside dispatcher calls, so its lifetime follows
        /// BuildKeyboardProtocol and DisconnectKeyboardProtocol.
        /// </summary>
        private ICctvKeyboard m_keyboard;

        #endregion
        #region Properties
        /// <summary>
        /// Sets the address.
        /// </summary>
        public int Address
        {
            set
            {
                // Write-only. When no protocol is built the value is dropped rather than stored
                // for later.
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        m_keyboard.Address = value;
                    }
                });
            }
        }

        /// <summary>
        /// Gets or sets the application number.
        /// </summary>
        /// <value>The application number.</value>
        public int ApplicationNumber
        {
            get
            {
                // Returns 0 when no protocol is built or no dispatcher is available, so 0 cannot
                // be told apart from a real application number 0.
                var applicationNumber = 0;
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        applicationNumber = m_keyboard.ApplicationNumber;
                    }
                });

                return applicationNumber;
            }
            set
            {
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        m_keyboard.ApplicationNumber = value;
                    }
                });
            }
        }
        /// <summary>
        /// Gets or sets the camera number.
        /// </summary>
        public int CameraNumber
        {
            get
            {
                var cameraNumber = 0;
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        cameraNumber = m_keyboard.CameraNumber;
                    }
                });

                return cameraNumber;
            }
            set
            {
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        m_keyboard.CameraNumber = value;
                    }
                });
            }
        }
        /// <summary>
        /// Gets or sets the keyboard in playback mode.
        /// </summary>
        public bool KeyboardInPlaybackMode
        {
            get
            {
                var keyboardInPlaybackMode = false;
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        keyboardInPlaybackMode = m_keyboard.KeyboardInPlaybackMode;
                    }
                });

                return keyboardInPlaybackMode;
            }
            set
            {
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        m_keyboard.KeyboardInPlaybackMode = value;
                    }
                });
            }
        }

        /// <summary>
        /// Gets the linked joystick.
        /// </summary>
        public Guid LinkedJoystick
        {
            get
            {
                var linkedJoystick = Guid.Empty;
                SafeInvoke(() =>
                {
                    // Only a USB keyboard carries a linked joystick. Serial protocols and the
                    // no-keyboard case give Guid.Empty.
                    if (m_keyboard is ICctvKeyboardUsb keyboard)
                    {
                        linkedJoystick = keyboard.LinkedJoystick;
                    }
                });

                return linkedJoystick;
            }
        }
        /// <summary>
        /// Gets or sets the monitor number.
        /// </summary>
        public int MonitorNumber
        {
            get
            {
                var monitorNumber = 0;
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        monitorNumber = m_keyboard.MonitorNumber;
                    }
                });

                return monitorNumber;
            }
            set
            {
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        m_keyboard.MonitorNumber = value;
                    }
                });
            }
        }
        /// <summary>
        /// Gets or sets the number of tiles.
        /// </summary>
        public int NumberOfTiles
        {
            get
            {
                var numberOfTiles = 0;
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        numberOfTiles = m_keyboard.NumberOfTiles;
                    }
                });

                return numberOfTiles;
            }
            set
            {
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        m_keyboard.NumberOfTiles = value;
                    }
                });
            }
        }
        /// <summary>
        /// Gets or sets the tile number.
        /// </summary>
        public int TileNumber
        {
            get
            {
                var tileNumber = 0;
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        tileNumber = m_keyboard.TileNumber;
                    }
                });

                return tileNumber;
            }
            set
            {
                SafeInvoke(() =>
                {
                    if (m_keyboard != null)
                    {
                        m_keyboard.TileNumber = value;
                    }
                });
            }
        }
        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="CctvExternalKeyboard"/> class.
        /// </summary>
        public CctvExternalKeyboard()
        {
            // External mode validates entity IDs through the client service proxy created in
            // Initialize.
            m_isExternal = true;
            // Stays null until the dispatcher thread starts, and every call is skipped while it is
            // null.
            m_dispatcher = null;
            var dispatcherReady = new ManualResetEvent(false);

            var dispatcherThread = new Thread(() =>
            {
                // Runs on the new thread. Until this line has run, m_dispatcher is still null and
                // every SafeInvoke or SafeBeginInvoke call quietly does nothing. The constructor
                // waits for this line before returning, so callers see the dispatcher at once.
                m_dispatcher = Dispatcher.CurrentDispatcher;
                dispatcherReady.Set();
                // Blocks and pumps this thread's queue until InvokeShutdown in OnDispose stops it.
                Dispatcher.Run();
            })
            {
                // A background thread does not keep the process alive, so a pump that was never
                // shut down does not hold up exit.
                IsBackground = true
            };
            // Must be set before Start, because a thread's apartment state cannot be changed once
            // it is running.
            dispatcherThread.SetApartmentState(ApartmentState.STA);
            dispatcherThread.Start();
            dispatcherReady.WaitOne();
            dispatcherReady.Dispose();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CctvExternalKeyboard"/> class.
        /// </summary>
        public CctvExternalKeyboard(Dispatcher dispatcher)
        {
            m_isExternal = false;
            // The supplied dispatcher is used as given, and no thread is started. This mode
            // validates IDs through the IdValidationRequested handlers.
            m_dispatcher = dispatcher;
        }
        #endregion
        #region Interface ICCTVKeyboardCallback
        /// <summary>
        /// Called when [keyboard disconnected].
        /// </summary>
        public void OnKeyboardDisconnected()
        {
            // Queued without waiting, so the protocol thread is never blocked by Disconnected
            // subscribers.
            SafeBeginInvoke(() => Disconnected?.Invoke(this, EventArgs.Empty));
        }
        /// <summary>
        /// Called when [matrix command].
        /// </summary>
        /// <param name="commandCode">The command code.</param>
        /// <param name="arg1">The first function argument.</param>
        /// <param name="arg2">The second function argument.</param>
        public void OnMatrixCommand(MatrixCommand commandCode, int arg1, int arg2)
        {
            // Queued without waiting; the event args are built on the dispatcher thread from the
            // captured values.
            SafeBeginInvoke(() =>
            {
                var handler = MatrixCommandReceived;

                if (handler != null)
                {
                    var keyboardMatrixCommandInformation =
                        new KeyboardMatrixCommandReceivedEventArgs(commandCode, arg1, arg2);
                    handler(this, keyboardMatrixCommandInformation);
                }
            });
        }
        /// <summary>
        /// Called when [PTZ command].
        /// </summary>
        /// <param name="commandTypeCode">The command type code.</param>
        /// <param name="arg1">The first function argument.</param>
        /// <param name="arg2">The second function argument.</param>
        /// <param name="cameraNumber">The camera number.</param>
        public void OnPTZCommand(PtzCommandType commandTypeCode, int arg1, int arg2, int cameraNumber)
        {
            // Unlike the other keyboard callbacks, PTZ uses the synchronous invoke, so the
            // protocol waits until every PtzCommandReceived handler has finished.
            SafeInvoke(() =>
            {
                var handler = PtzCommandReceived;

                if (handler != null)
                {
                    var keyboardPTZCommandInformation =
                        new KeyboardPtzCommandReceivedEventArgs(commandTypeCode, arg1, arg2, cameraNumber);
                    handler(this, keyboardPTZCommandInformation);
                }
            });
        }
        /// <summary>
        /// Called when [receive from keyboard].
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="dataSize">Size of the data.</param>
        public void OnReceiveFromKeyboard(byte[] data, uint dataSize)
        {
            // Queued without waiting. If no protocol has been built, or it was disconnected before
            // this runs, the data is dropped.
            SafeBeginInvoke(() =>
            {
                if (m_keyboard != null)
                {
                    m_keyboard.OnReceiveFromKeyboard(data, dataSize);
                }
            });
        }

        /// <summary>
        /// Called when [transmit to keyboard].
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="dataSize">Size of the data.</param>
        public void OnTransmitToKeyboard(ref byte[] data, uint dataSize)
        {
            // A lambda cannot capture a ref parameter, so the array is copied into a local for the
            // dispatcher call and written back afterwards.
            var newData = data;

            SafeInvoke(() =>
            {
                var handler = CommandDataReceived;

                if (handler != null)
                {
                    handler(this, new KeyboardDataEventArgs(newData, dataSize));
                }
            });

            // The lambda never reassigns newData, so the caller always gets back the same array
            // reference it passed in.
            data = newData;
        }

        /// <summary>
        /// Called when [USB device connected].
        /// </summary>
        public void OnUsbDeviceConnected()
        {
            // Connection changes are passed on only to USB protocols and are ignored otherwise.
            SafeInvoke(() =>
            {
                if (m_keyboard is ICctvKeyboardUsb keyboard)
                {
                    keyboard.OnKeyboardConnected();
                }
            });
        }

        /// <summary>
        /// Called when [USB device disconnected].
        /// </summary>
        public void OnUsbDeviceDisconnected()
        {
            SafeInvoke(() =>
            {
                if (m_keyboard is ICctvKeyboardUsb keyboard)
                {
                    keyboard.OnKeyboardDisconnected();
                }
            });
        }
        #endregion
        #region Interface ICCTVExternalKeyboard
        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        protected override void OnDispose()
        {
            // The pump is shut down before the keyboard is disposed, so the keyboard's Dispose
            // runs on the calling thread, not the dispatcher. A dispatcher passed to the
            // constructor belongs to the caller and is left running.
            if (m_isExternal)
            {
                m_dispatcher.InvokeShutdown();
            }
            (m_keyboard as IDisposable)?.Dispose();

            base.OnDispose();
        }

        /// <summary>
        /// Builds the keyboard protocol.
        /// </summary>
        /// <param name="protocolGuidToBuild">The protocol GUID to build.</param>
        public void BuildKeyboardProtocol(Guid protocolGuidToBuild)
        {
            // Queued rather than run right away. m_keyboard is only ever assigned on the
            // dispatcher thread, so the accessors that marshal their reads see a consistent value.
            SafeBeginInvoke(() => m_keyboard = KeyboardProtocolBuilder.Build(protocolGuidToBuild, this));
        }

        /// <summary>
        /// Disconnects the current keyboard protocol.
        /// </summary>
        public void DisconnectKeyboardProtocol(Guid protocolId)
        {
            SafeBeginInvoke(() =>
                            {
                                // The protocol is destroyed by id, not by the current instance.
                                // The id passed in is expected to match the protocol that was
                                // built.
                                KeyboardProtocolBuilder.Destroy(protocolId);
                                // Cleared so that later property reads fall back to their defaults
                                // and later writes are ignored.
                                m_keyboard = null;
                            });
        }
        /// <summary>
        /// Gets the CCTV keyboard's USB connection parameter product identifier.
        /// </summary>
        /// <returns></returns>
        public int GetCctvKeyboardUsbConnectionParameterProductId()
        {
            // -1 means there is no protocol, or the protocol is not USB.
            var productId = -1;
            SafeInvoke(() =>
            {
                if (m_keyboard is ICctvKeyboardUsb keyboard)
                {
                    productId = keyboard.ProductId;
                }
            });

            return productId;
        }
        /// <summary>
        /// Gets the CCTV keyboard's USB connection parameter vendor identifier.
        /// </summary>
        /// <returns></returns>
        public int GetCctvKeyboardUsbConnectionParameterVendorId()
        {
            // -1 means there is no protocol, or the protocol is not USB.
            var vendorId = -1;
            SafeInvoke(() =>
            {
                if (m_keyboard is ICctvKeyboardUsb keyboard)
                {
                    vendorId = keyboard.VendorId;
                }
            });

            return vendorId;
        }
        /// <summary>
        /// Initializes the specified CCTV keyboard client service host.
        /// </summary>
        /// <param name="cctvKeyboardClientServiceHost">The CCTV keyboard client service host.</param>
        public void Initialize(string cctvKeyboardClientServiceHost)
        {
            // Must be called before any ID check in external mode, since IsIDValidForGivenType
            // uses this proxy without a null check.
            m_cctvKeyboardClientService = ServicePortal.CreateServiceProxy<ICctvKeyboardClientService>(cctvKeyboardClientServiceHost);
        }
        /// <summary>
        /// Determines whether [is ID valid for given type] [the specified ID].
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <param name="typeOfIdToCheck">The type of ID to check.</param>
        /// <param name="valid">if set to <c>true</c> [valid].</param>
        /// <returns>
        ///     <c>true</c> if [is ID valid for given type] [the specified ID]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsIDValidForGivenType(uint id, EntityType typeOfIdToCheck, out bool valid)
        {
            var isValid = false;
            SafeInvoke(() =>
            {
                var handler = IdValidationRequested;

                if (m_isExternal || handler != null)
                {
                    var keyboardIDValidation = new KeyboardIdValidationEventArgs(id, typeOfIdToCheck);

                    // Initialize must have run before this point in external mode, or
                    // m_cctvKeyboardClientService is still null.
                    if (m_isExternal)
                    {
                        // External mode does not need a subscriber to validate.
                        // In external mode the answer comes from the client service proxy, and the
                        // event is never raised. The uint-to-int cast is unchecked by default, so
                        // 4294967295 arrives as -1.
                        isValid = m_cctvKeyboardClientService.IsEntityValid((int)id, typeOfIdToCheck);
                    }
                    else
                    {
                        // Subscribers run synchronously here and report the outcome by setting
                        // IsValid on the args.
                        handler(this, keyboardIDValidation);
                        isValid = keyboardIDValidation.IsValid;
                    }
                }
            });

            // The out parameter and the return value always carry the same result. It is false
            // when nobody is subscribed outside external mode or the dispatcher is missing.
            valid = isValid;
            return isValid;
        }
        /// <summary>
        /// Called when [bad matrix command].
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="dataSize">Size of the data.</param>
        /// <returns>
        /// True if you handled the data, false if you did not.
        /// </returns>
        public bool OnBadMatrixCommand(ref byte[] data, uint dataSize)
        {
            var newData = data;
            SafeInvoke(() =>
            {
                var handler = BadMatrixCommandReceived;

                if (handler != null)
                {
                    handler(this, new KeyboardDataEventArgs(newData, dataSize));
                }
            });

            data = newData;
            // Returns true whether or not any handler was subscribed.
            return true;
        }
        /// <summary>
        /// Called when [bad PTZ command].
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="dataSize">Size of the data.</param>
        /// <returns>
        /// True if you handled the data, false if you did not.
        /// </returns>
        public bool OnBadPTZCommand(ref byte[] data, uint dataSize)
        {
            var newData = data;
            SafeInvoke(() =>
            {
                var handler = BadPtzCommandReceived;

                if (handler != null)
                {
                    handler(this, new KeyboardDataEventArgs(newData, dataSize));
                }
            });

            data = newData;
            // Returns true whether or not any handler was subscribed, the same as for bad matrix
            // commands.
            return true;
        }

        /// <summary>Called when [keyboard login].</summary>
        /// <param name="pinNumber">The pin number.</param>
        /// <param name="password">The password.</param>
        /// <returns>True if you handled the login command, false otherwise.</returns>
        public bool OnKeyboardLogin(string pinNumber, string password)
        {
            // Returns true without looking at either argument.
            return true;
        }

        /// <summary>Called when [keyboard logout].</summary>
        /// <returns>True if you handled the logout command, false otherwise.</returns>
        public bool OnKeyboardLogout()
        {
            return true;
        }

        /// <summary>
        /// Sets the joystick.
        /// </summary>
        /// <param name="joystick">The joystick.</param>
        public void SetJoystick(IJoystick joystick)
        {
            SafeInvoke(() =>
            {
                // A joystick set while no USB protocol is built is not kept. It has to be set
                // again after BuildKeyboardProtocol has run.
                if (m_keyboard is ICctvKeyboardUsb keyboard)
                {
                    keyboard.SetJoystick(joystick);
                }
            });
        }

        #endregion
        #region Private Methods
        /// <summary>
        ///     Safes the begin invoke dispatcherExtensions.
        /// </summary>
        /// <param name="action">The action.</param>
        private void SafeBeginInvoke(Action action)
        {
            // Queues the action and returns at once. A null dispatcher drops the action.
            m_dispatcher?.SafeBeginInvoke(action);
        }
        /// <summary>
        /// Safe invoke.
        /// </summary>
        private void SafeInvoke(Action action)
        {
            // Blocks until the action has run on the dispatcher thread. A null dispatcher drops
            // the action, and the caller's locals keep their defaults.
            m_dispatcher?.SafeInvoke(action);
        }
        #endregion
    }
}

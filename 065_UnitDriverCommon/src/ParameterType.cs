using System;
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Xml.Serialization;


namespace UnitDriverCommon
{
	/// <summary>
	/// The COM GUID and every numeric value below form the contract with the host and with COM
	/// clients. Keep the GUID unchanged, and never renumber, reuse or delete a member; a parameter
	/// stored or sent under one number would be read as a different parameter.
	/// </summary>
	[ComVisible(true), Guid("c6b4c7e8-6202-42c2-92ec-74fe17191e46"), Obfuscation(ApplyToMembers = true, StripAfterObfuscation = true, Exclude = true)]
	public enum ParameterType
	{
		/// <summary>
		/// Unknown ParameterType value.
		/// </summary>
		Unknown = 0,


		/// <summary>
		/// Values run without gaps from 0 to 520, and each hex comment restates the decimal value
		/// beside it. Add new members after the last one with the next free number, and keep the
		/// hex comment in step with the decimal value.
		/// </summary>
		Unit_FirmwareVersion = 1, // 0x00000001
		Unit_ConfigUrl = 2, // 0x00000002
		Unit_RebootSupportedCap = 3, // 0x00000003
		Unit_IdentifySupportedCap = 4, // 0x00000004
		Unit_OVReadySupportedCap = 5, // 0x00000005
		Unit_DriverSuppliedName = 6, // 0x00000006
		Unit_ArchiverMastershipState = 7, // 0x00000007
		Unit_UseFactoryConfig = 8, // 0x00000008
		Unit_DisableIGMPv3 = 9, // 0x00000009
		Unit_HardwareType = 10, // 0x0000000a
		Unit_AuthScheme = 11, // 0x0000000b
		Unit_IgnorePingFailureWhileArchiving = 12, // 0x0000000c
		Unit_RestrictedUnit = 13, // 0x0000000d
		/// <summary>
		/// Entity_Present and the later *_Present members are per-entity flags, kept apart from the
		/// Unit_ group even though they sit next to it in numbering.
		/// </summary>
		Entity_Present = 14, // 0x0000000e
		Brand_CompanyName = 15, // 0x0000000f
		Brand_ModelName = 16, // 0x00000010
		Network_CommandPort = 17, // 0x00000011
		Network_DHCP = 18, // 0x00000012
		/// <summary>
		/// Static* members hold the address the driver is asked to configure. Current* members hold
		/// the address the unit reports. They can differ while DHCP is on, so read the Current*
		/// values when the live address is needed.
		/// </summary>
		Network_StaticIpAddress = 19, // 0x00000013
		Network_DHCPIpAddress = 20, // 0x00000014
		Network_StaticSubnetMask = 21, // 0x00000015
		Network_StaticDefaultGateway = 22, // 0x00000016
		Network_CurrentIpAddress = 23, // 0x00000017
		Network_CurrentSubnetMask = 24, // 0x00000018
		Network_CurrentDefaultGateway = 25, // 0x00000019
		Network_ConnectionType = 26, // 0x0000001a
		Network_MulticastIpAddress = 27, // 0x0000001b
		Network_MulticastPort = 28, // 0x0000001c
		Network_MulticastSourceIpAddress = 29, // 0x0000001d
		Network_UnicastPort = 30, // 0x0000001e
		/// <summary>
		/// Each Set*Supported or *Supported member is a capability flag that pairs with the value
		/// member of the same name. Host code is expected to consult the flag before it reads or
		/// writes the paired value.
		/// </summary>
		Network_SetCommandPortSupported = 31, // 0x0000001f
		Network_SetDHCPSupported = 32, // 0x00000020
		Network_SetStaticIpAddressSupported = 33, // 0x00000021
		Network_ChangeHostnameSupported = 34, // 0x00000022
		Network_Hostname = 35, // 0x00000023
		Network_IPv6Supported = 36, // 0x00000024
		VideoInput_AnalogFormatVisible = 37, // 0x00000025
		VideoInput_AnalogFormat = 38, // 0x00000026
		VideoInput_BrightnessSupported = 39, // 0x00000027
		VideoInput_ContrastSupported = 40, // 0x00000028
		VideoInput_HueSupported = 41, // 0x00000029
		VideoInput_SaturationSupported = 42, // 0x0000002a
		VideoInput_Brightness = 43, // 0x0000002b
		VideoInput_Contrast = 44, // 0x0000002c
		VideoInput_Hue = 45, // 0x0000002d
		VideoInput_Saturation = 46, // 0x0000002e
		VideoInput_Rtsp_Supported = 47, // 0x0000002f
		VideoInput_Rtsp_Keyframe_Request_Method = 48, // 0x00000030
		VideoInput_SetAnalogFormatSupported = 49, // 0x00000031
		VideoInput_VideoSignalState = 50, // 0x00000032
		VideoInput_VirtualCamera = 51, // 0x00000033
		VideoInput_EncoderCommandsSupported = 52, // 0x00000034
		VideoInput_EncoderCommandString = 53, // 0x00000035
		VideoInput_BacklightCompensationSupported = 54, // 0x00000036
		/// <summary>
		/// ModesSupported holds the list of allowed modes and LevelSupported says whether the level
		/// can be set. The mode and level members that follow must take a value from that list.
		/// </summary>
		VideoInput_BacklightCompensationModesSupported = 55, // 0x00000037
		VideoInput_BacklightCompensationLevelSupported = 56, // 0x00000038
		VideoInput_BacklightCompensationMode = 57, // 0x00000039
		VideoInput_BacklightCompensationLevel = 58, // 0x0000003a
		VideoInput_SharpnessSupported = 59, // 0x0000003b
		VideoInput_Sharpness = 60, // 0x0000003c
		VideoInput_IrCutFilterSupported = 61, // 0x0000003d
		VideoInput_IrCutFilterModesSupported = 62, // 0x0000003e
		VideoInput_IrCutFilterMode = 63, // 0x0000003f
		VideoInput_WhiteBalanceSupported = 64, // 0x00000040
		VideoInput_WhiteBalanceModesSupported = 65, // 0x00000041
		VideoInput_WhiteBalanceRGainSupported = 66, // 0x00000042
		VideoInput_WhiteBalanceBGainSupported = 67, // 0x00000043
		VideoInput_WhiteBalanceMode = 68, // 0x00000044
		VideoInput_WhiteBalanceRGain = 69, // 0x00000045
		VideoInput_WhiteBalanceBGain = 70, // 0x00000046
		VideoInput_WideDynamicRangeSupported = 71, // 0x00000047
		VideoInput_WideDynamicRangeModesSupported = 72, // 0x00000048
		VideoInput_WideDynamicRangeLevelSupported = 73, // 0x00000049
		VideoInput_WideDynamicRangeMode = 74, // 0x0000004a
		VideoInput_WideDynamicRangeLevel = 75, // 0x0000004b
		VideoInput_ImageStabilizationSupported = 76, // 0x0000004c
		VideoInput_ImageStabilizationModesSupported = 77, // 0x0000004d
		VideoInput_ImageStabilizationLevelSupported = 78, // 0x0000004e
		VideoInput_ImageStabilizationMode = 79, // 0x0000004f
		VideoInput_ImageStabilizationLevel = 80, // 0x00000050
		VideoInput_CaptureModeList = 81, // 0x00000051
		VideoInput_CodecConfiguration = 82, // 0x00000052
		VideoInput_CodecCapabilities = 83, // 0x00000053
		VideoInput_CodecCapabilitiesByStream = 84, // 0x00000054
		VideoInput_CameraType_WearableCamera = 85, // 0x00000055
		VideoInput_OrderStreamsByCodec = 86, // 0x00000056
		VideoInput_WiseStreamSupported = 87, // 0x00000057
		VideoInput_LensId = 88, // 0x00000058
		VideoInput_LensManufacturer = 89, // 0x00000059
		VideoInput_FishEyeBuiltin = 90, // 0x0000005a
		VideoInput_LensDataInsertModelName = 91, // 0x0000005b
		VideoInput_PtzMode = 92, // 0x0000005c
		VideoInput_PtzModeSupported = 93, // 0x0000005d
		VideoInput_PtzProtocol = 94, // 0x0000005e
		VideoInput_PtzProtocolsSupported = 95, // 0x0000005f
		VideoInput_ObjectLeftEventSupported = 96, // 0x00000060
		VideoInput_ObjectRemovedEventSupported = 97, // 0x00000061
		VideoInput_TamperingEventSupported = 98, // 0x00000062
		VideoInput_SignalLostEventSupported = 99, // 0x00000063
		VideoInput_FaceDetectionEventSupported = 100, // 0x00000064
		VideoInput_AudioAlarmEventSupported = 101, // 0x00000065
		VideoInput_VideoAnalyticsEventSupported = 102, // 0x00000066
		VideoInput_Tampering_Reason = 103, // 0x00000067
		/// <summary>
		/// The motion members identify the video input and the region reporting motion: RoiNumber
		/// picks the region and Level gives its amount. They sit between the VideoInput capability
		/// flags, yet still belong to the motion group.
		/// </summary>
		Metadata_AssociatedVideoInputNumber = 104, // 0x00000068
		Motion_State = 105, // 0x00000069
		Motion_RoiNumber = 106, // 0x0000006a
		Motion_Level = 107, // 0x0000006b
		VideoInput_HardwareMotionDetectionSupported = 108, // 0x0000006c
		VideoInput_HardwareMotionDetectionZoneSupported = 109, // 0x0000006d
		VideoInput_HardwareMotionDetectionMaxRoiCount = 110, // 0x0000006e
		VideoInput_HardwareMotionDetectionEnabled = 111, // 0x0000006f
		VideoInput_HardwareMotionDetectionRoiEnabled = 112, // 0x00000070
		VideoInput_HardwareMotionDetectionRoiPosition = 113, // 0x00000071
		VideoInput_HardwareMotionDetectionRoiOnThreshold = 114, // 0x00000072
		VideoInput_HardwareMotionDetectionRoiOffThresold = 115, // 0x00000073
		VideoInput_HardwareMotionDetectionRoiSensibility = 116, // 0x00000074
		VideoInput_HardwareMotionDetectionThresholdDisabled = 117, // 0x00000075
		VideoInput_HardwareMotionDetectionThresholdOffDisabled = 118, // 0x00000076
		VideoInput_HardwareMotionDetectionIrregularZoneShapeSupported = 119, // 0x00000077
		VideoInput_HardwareMotionDetectionMaskSize = 120, // 0x00000078
		VideoInput_HardwareMotionDetectionAddRoi = 121, // 0x00000079
		VideoInput_HardwareMotionDetectionMotionOnEvent = 122, // 0x0000007a
		VideoInput_HardwareMotionDetectionMotionOffEvent = 123, // 0x0000007b
		VideoInput_HardwareMotionDetectionSensitivityDisabled = 124, // 0x0000007c
		VideoInput_SoftwareMotionDetectionSensitivityDisabled = 125, // 0x0000007d
		/// <summary>
		/// Everything from here through the Stream_ members is set per stream of a video input, not
		/// per input. The same parameter number can therefore carry a different value for each
		/// stream.
		/// </summary>
		VideoInput_Stream_KeyFrameCompletedByDecoderInfo = 126, // 0x0000007e
		VideoInput_Stream_Codec = 127, // 0x0000007f
		VideoInput_Stream_Codec_Count = 128, // 0x00000080
		VideoInput_Stream_CodecCountMappingSupported = 129, // 0x00000081
		VideoInput_Stream_SupportedConnectionTypeList = 130, // 0x00000082
		VideoInput_Stream_ControllerTypeList = 131, // 0x00000083
		VideoInput_Stream_SupportedFrameRateList = 132, // 0x00000084
		VideoInput_Stream_SupportedH264Profiles = 133, // 0x00000085
		VideoInput_Stream_MinBitRate = 134, // 0x00000086
		VideoInput_Stream_MaxBitRate = 135, // 0x00000087
		VideoInput_Stream_SupportedResolutionList = 136, // 0x00000088
		VideoInput_Stream_QualitySupported = 137, // 0x00000089
		VideoInput_Stream_GopSizeSupported = 138, // 0x0000008a
		VideoInput_Stream_VariableBitrateSupported = 139, // 0x0000008b
		VideoInput_Stream_BitRateLinkedToBitRateMode = 140, // 0x0000008c
		VideoInput_Stream_QualityLinkedToBitRateMode = 141, // 0x0000008d
		VideoInput_Stream_SoftwareMotionDetectionSupported = 142, // 0x0000008e
		VideoInput_Stream_BitRateSupported = 143, // 0x0000008f
		VideoInput_Stream_FrameRateSupported = 144, // 0x00000090
		VideoInput_Stream_FrameRate = 145, // 0x00000091
		VideoInput_Stream_Quality = 146, // 0x00000092
		/// <summary>
		/// These eleven members mirror, one to one and in the same order, the fields of the Windows
		/// BITMAPINFOHEADER structure, so each carries the value of the field with the same suffix.
		/// </summary>
		VideoInput_Stream_Resolution = 147, // 0x00000093
		VideoInput_Stream_H264Profile = 148, // 0x00000094
		VideoInput_Stream_BitRate = 149, // 0x00000095
		VideoInput_Stream_VariableBitRate = 150, // 0x00000096
		VideoInput_Stream_GopSize = 151, // 0x00000097
		/// <summary>
		/// The Min and Max pair for GOP size bounds VideoInput_Stream_GopSize. GopSize_Seconds
		/// expresses the GOP as a duration rather than a frame count.
		/// </summary>
		VideoInput_Stream_GopSize_Min = 152, // 0x00000098
		VideoInput_Stream_GopSize_Max = 153, // 0x00000099
		VideoInput_Stream_DisableBestAvailableConnection = 154, // 0x0000009a
		VideoInput_Stream_GopSize_Seconds = 155, // 0x0000009b
		VideoInput_Stream_Present = 156, // 0x0000009c
		VideoInput_Stream_Rtsp_KeepAlive = 157, // 0x0000009d
		VideoInput_Stream_Rtsp_IgnoreSessionTimeout = 158, // 0x0000009e
		VideoInput_Stream_Rtcp_KeepAlive = 159, // 0x0000009f
		/// <summary>
		/// The four crop members are ratios of the full frame rather than pixel counts. X and Y set
		/// the crop origin, and Width and Height set its extent.
		/// </summary>
		VideoInput_Stream_Rtcp_Interleaved_KeepAliveSupported = 160, // 0x000000a0
		VideoInput_Stream_DefaultConfiguration = 161, // 0x000000a1
		VideoInput_Stream_SkipReservedNal = 162, // 0x000000a2
		VideoInput_Stream_SendStartStopToDriver = 163, // 0x000000a3
		Stream_PollTransmissionTimeout = 164, // 0x000000a4
		VideoInput_Stream_MulticastSource = 165, // 0x000000a5
		VideoInput_Stream_RtspOverHttp_RemoveBase64LineBreak = 166, // 0x000000a6
		VideoInput_Stream_ForceInterleavedTransportHeader = 167, // 0x000000a7
		VideoInput_Stream_SignalLostOnRtspErrorSupported = 168, // 0x000000a8
		VideoInput_Stream_SignalLostOnRtspError_ErrorCode = 169, // 0x000000a9
		VideoInput_Stream_BitmapHeader_biSize = 170, // 0x000000aa
		VideoInput_Stream_BitmapHeader_biWidth = 171, // 0x000000ab
		VideoInput_Stream_BitmapHeader_biHeight = 172, // 0x000000ac
		VideoInput_Stream_BitmapHeader_biPlanes = 173, // 0x000000ad
		VideoInput_Stream_BitmapHeader_biBitCount = 174, // 0x000000ae
		VideoInput_Stream_BitmapHeader_biCompression = 175, // 0x000000af
		VideoInput_Stream_BitmapHeader_biSizeImage = 176, // 0x000000b0
		VideoInput_Stream_BitmapHeader_biXPelsPerMeter = 177, // 0x000000b1
		VideoInput_Stream_BitmapHeader_biYPelsPerMeter = 178, // 0x000000b2
		VideoInput_Stream_BitmapHeader_biClrUsed = 179, // 0x000000b3
		VideoInput_Stream_BitmapHeader_biClrImportant = 180, // 0x000000b4
		VideoInput_Stream_OverwriteRTPTimestamp = 181, // 0x000000b5
		VideoInput_Stream_RTPTimestampFrequency = 182, // 0x000000b6
		VideoInput_Stream_CropXRatio = 183, // 0x000000b7
		VideoInput_Stream_CropYRatio = 184, // 0x000000b8
		VideoInput_Stream_CropWidthRatio = 185, // 0x000000b9
		VideoInput_Stream_CropHeightRatio = 186, // 0x000000ba
		VideoInput_Stream_Rtsp_StartWithOption = 187, // 0x000000bb
		VideoInput_Stream_Update_SDP = 188, // 0x000000bc
		VideoInput_Stream_PresetList = 189, // 0x000000bd
		/// <summary>
		/// The OnSendCommand_, OnConnect_ and OnDiscovered_ members hold data that comes with a
		/// specific event or call, rather than stored configuration.
		/// </summary>
		OnSendCommand_GetURI_URI = 190, // 0x000000be
		OnSendCommand_GetURI_Http_Header_Connection = 191, // 0x000000bf
		OnSendCommand_GetURI_Http_Header_ContentType = 192, // 0x000000c0
		Pin_State = 193, // 0x000000c1
		InputPin_SingleEdgeEventRestricted = 194, // 0x000000c2
		InputPin_IdleStateChangeSupported = 195, // 0x000000c3
		InputPin_IdleState = 196, // 0x000000c4
		InputPin_InitialStateRequestSupported = 197, // 0x000000c5
		SerialPort_Mode = 198, // 0x000000c6
		SerialPort_Speed = 199, // 0x000000c7
		SerialPort_Parity = 200, // 0x000000c8
		SerialPort_DataBits = 201, // 0x000000c9
		/// <summary>
		/// The members below cross 255, so the enum's underlying type, int by default, cannot be
		/// narrowed to byte without colliding values.
		/// </summary>
		SerialPort_StopBits = 202, // 0x000000ca
		SerialPort_SupportedModeList = 203, // 0x000000cb
		SerialPort_SetSpeedSupported = 204, // 0x000000cc
		SerialPort_SetParitySupported = 205, // 0x000000cd
		SerialPort_SetDataBitsSupported = 206, // 0x000000ce
		SerialPort_SetStopBitsSupported = 207, // 0x000000cf
		PTZMotor_CameraNumber = 208, // 0x000000d0
		PTZMotor_CameraNumberChangeSupported = 209, // 0x000000d1
		PTZMotor_CameraLinkChangeSupported = 210, // 0x000000d2
		PTZMotor_LinkedCamera = 211, // 0x000000d3
		PTZMotor_PanSpeed = 212, // 0x000000d4
		PTZMotor_TiltSpeed = 213, // 0x000000d5
		PTZMotor_ZoomDirection = 214, // 0x000000d6
		PTZMotor_ZoomSpeed = 215, // 0x000000d7
		PTZMotor_IrisDirection = 216, // 0x000000d8
		PTZMotor_FocusDirection = 217, // 0x000000d9
		PTZMotor_NumberParameter = 218, // 0x000000da
		PTZMotor_ProtocolId = 219, // 0x000000db
		PTZMotor_NumberPreset = 220, // 0x000000dc
		PTZMotor_NumberPattern = 221, // 0x000000dd
		PTZMotor_NumberPresetTour = 222, // 0x000000de
		PTZMotor_NumberAux = 223, // 0x000000df
		PTZMotor_MaxCameraNumber = 224, // 0x000000e0
		/// <summary>
		/// The *Base members give the number at which presets, patterns, preset tours and aux
		/// outputs start. Each pairs with the Number* count above it; for example, a base of 1 with
		/// a count of 64 covers the range 1 to 64.
		/// </summary>
		PTZMotor_PresetBase = 225, // 0x000000e1
		PTZMotor_PatternBase = 226, // 0x000000e2
		PTZMotor_PresetTourBase = 227, // 0x000000e3
		PTZMotor_AuxBase = 228, // 0x000000e4
		PTZMotor_StartZoomSupported = 229, // 0x000000e5
		PTZMotor_StopZoomSupported = 230, // 0x000000e6
		PTZMotor_StartPanTiltSupported = 231, // 0x000000e7
		PTZMotor_StopPanTiltSupported = 232, // 0x000000e8
		PTZMotor_GotoPresetSupported = 233, // 0x000000e9
		PTZMotor_SetPresetSupported = 234, // 0x000000ea
		PTZMotor_ClearPresetSupported = 235, // 0x000000eb
		PTZMotor_StartIrisSupported = 236, // 0x000000ec
		PTZMotor_StopIrisSupported = 237, // 0x000000ed
		PTZMotor_StartFocusSupported = 238, // 0x000000ee
		PTZMotor_StopFocusSupported = 239, // 0x000000ef
		PTZMotor_SetAuxSupported = 240, // 0x000000f0
		PTZMotor_ClearAuxSupported = 241, // 0x000000f1
		PTZMotor_StartPatternSupported = 242, // 0x000000f2
		PTZMotor_StopPatternSupported = 243, // 0x000000f3
		PTZMotor_RunPatternSupported = 244, // 0x000000f4
		PTZMotor_ClearPatternSupported = 245, // 0x000000f5
		PTZMotor_StartPresetTourSupported = 246, // 0x000000f6
		PTZMotor_StopPresetTourSupported = 247, // 0x000000f7
		PTZMotor_FlipSupported = 248, // 0x000000f8
		PTZMotor_GetPositionSupported = 249, // 0x000000f9
		PTZMotor_EnterSupported = 250, // 0x000000fa
		PTZMotor_PreviousSupported = 251, // 0x000000fb
		PTZMotor_HomeSupported = 252, // 0x000000fc
		PTZMotor_MenuOnSupported = 253, // 0x000000fd
		PTZMotor_MenuOffSupported = 254, // 0x000000fe
		PTZMotor_MenuUpSupported = 255, // 0x000000ff
		PTZMotor_MenuDownSupported = 256, // 0x00000100
		PTZMotor_MenuLeftSupported = 257, // 0x00000101
		PTZMotor_MenuRightSupported = 258, // 0x00000102
		PTZMotor_ThrottlerEnabled = 259, // 0x00000103
		/// <summary>
		/// The command interval paces the PTZ commands sent to the motor and applies while the
		/// throttler flag above is enabled.
		/// </summary>
		PTZMotor_PTZCommandInterval = 260, // 0x00000104
		PTZMotor_SpecificCommandSupported = 261, // 0x00000105
		PTZMotor_SpecificCommand_LockSupported = 262, // 0x00000106
		PTZMotor_SpecificCommand_FocusAutoSupported = 263, // 0x00000107
		PTZMotor_SpecificCommand_FocusManualSupported = 264, // 0x00000108
		PTZMotor_SpecificCommand_IrisAutoSupported = 265, // 0x00000109
		PTZMotor_SpecificCommand_IrisManualSupported = 266, // 0x0000010a
		PTZMotor_SpecificCommand_OneShotAutoFocusSupported = 267, // 0x0000010b
		PTZMotor_SpecificCommand_AutoRunSupported = 268, // 0x0000010c
		PTZMotor_ProtocolChangeSupported = 269, // 0x0000010d
		PTZMotor_GotoAbsolutePositionSupported = 270, // 0x0000010e
		PTZMotor_GotoRelativePositionSupported = 271, // 0x0000010f
		PTZMotor_MaxPan = 272, // 0x00000110
		PTZMotor_MinPan = 273, // 0x00000111
		PTZMotor_MaxTilt = 274, // 0x00000112
		PTZMotor_MinTilt = 275, // 0x00000113
		PTZMotor_MaxZoomFactor = 276, // 0x00000114
		PTZMotor_PanDegree = 277, // 0x00000115
		PTZMotor_TiltDegree = 278, // 0x00000116
		PTZMotor_ZoomFactor = 279, // 0x00000117
		/// <summary>
		/// Range members come in Min and Max pairs per coordinate space: spherical degrees, zoom
		/// factor, field of view, focal length and an unnamed space. Callers should read the pair
		/// for the space PTZMotor_NormalizedCoordinates selects.
		/// </summary>
		PTZMotor_NormalizedCoordinates = 280, // 0x00000118
		PTZMotor_SphericalSpace_PanMin = 281, // 0x00000119
		PTZMotor_SphericalSpace_PanMax = 282, // 0x0000011a
		PTZMotor_SphericalSpace_TiltMin = 283, // 0x0000011b
		PTZMotor_SphericalSpace_TiltMax = 284, // 0x0000011c
		PTZMotor_SphericalSpace_DeviceLimit_PanLeft = 285, // 0x0000011d
		PTZMotor_SphericalSpace_DeviceLimit_PanRight = 286, // 0x0000011e
		PTZMotor_SphericalSpace_DeviceLimit_TiltDown = 287, // 0x0000011f
		PTZMotor_SphericalSpace_DeviceLimit_TiltUp = 288, // 0x00000120
		PTZMotor_ZoomFactorSpace_Min = 289, // 0x00000121
		PTZMotor_ZoomFactorSpace_Max = 290, // 0x00000122
		PTZMotor_HorizontalFov_Min = 291, // 0x00000123
		PTZMotor_HorizontalFov_Max = 292, // 0x00000124
		PTZMotor_VerticalFov_Min = 293, // 0x00000125
		PTZMotor_VerticalFov_Max = 294, // 0x00000126
		PTZMotor_FocalLength_Min = 295, // 0x00000127
		PTZMotor_FocalLength_Max = 296, // 0x00000128
		PTZMotor_UnknownSpace_PanMin = 297, // 0x00000129
		PTZMotor_UnknownSpace_PanMax = 298, // 0x0000012a
		PTZMotor_UnknownSpace_TiltMin = 299, // 0x0000012b
		PTZMotor_UnknownSpace_TiltMax = 300, // 0x0000012c
		PTZMotor_UnknownSpace_ZoomMin = 301, // 0x0000012d
		PTZMotor_UnknownSpace_ZoomMax = 302, // 0x0000012e
		/// <summary>
		/// The invert flags and the offsets adjust pan and tilt on top of the ranges above.
		/// </summary>
		PTZMotor_InvertPan = 303, // 0x0000012f
		PTZMotor_InvertTilt = 304, // 0x00000130
		PTZMotor_PanOffset = 305, // 0x00000131
		PTZMotor_TiltOffset = 306, // 0x00000132
		Audio_SupportedConnectionTypeList = 307, // 0x00000133
		Audio_SupportedDataFormatList = 308, // 0x00000134
		Audio_ControllerTypeList = 309, // 0x00000135
		Audio_SupportedDuplexModeList = 310, // 0x00000136
		Audio_DataFormat = 311, // 0x00000137
		Audio_DuplexMode = 312, // 0x00000138
		AudioInput_SupportedInputTypeList = 313, // 0x00000139
		AudioInput_GainSupported = 314, // 0x0000013a
		AudioInput_SamplingRateSupported = 315, // 0x0000013b
		AudioInput_BitRateSupported = 316, // 0x0000013c
		AudioInput_MaxSampleSize = 317, // 0x0000013d
		AudioInput_InputType = 318, // 0x0000013e
		AudioInput_Gain = 319, // 0x0000013f
		AudioInput_SamplingRate = 320, // 0x00000140
		AudioInput_BitRate = 321, // 0x00000141
		AudioInput_AACSamplingRates = 322, // 0x00000142
		AudioInput_AACBitRates = 323, // 0x00000143
		AudioOutput_VolumeSupported = 324, // 0x00000144
		AudioOutput_Volume = 325, // 0x00000145
		AudioOutput_PrologueTimeout = 326, // 0x00000146
		/// <summary>
		/// The username and password travel as ordinary parameter values, so any code that logs or
		/// dumps parameters will expose them unless it leaves these two out.
		/// </summary>
		DiscoverySpecific_Username = 327, // 0x00000147
		DiscoverySpecific_Password = 328, // 0x00000148
		DiscoverySpecific_RefuseUnsecureAuth = 329, // 0x00000149
		DiscoverySpecific_SupportIpScan = 330, // 0x0000014a
		DiscoverySpecific_UseIpScan = 331, // 0x0000014b
		/// <summary>
		/// The start and stop addresses bound the IP scan and are used only when UseIpScan is set.
		/// </summary>
		DiscoverySpecific_StartIpAddress = 332, // 0x0000014c
		DiscoverySpecific_StopIpAddress = 333, // 0x0000014d
		DiscoverySpecific_HttpPort = 334, // 0x0000014e
		OnConnect_DriverIdGuid = 335, // 0x0000014f
		OnConnect_DriverName = 336, // 0x00000150
		OnConnect_UnitIpAddress = 337, // 0x00000151
		OnConnect_UnitPort = 338, // 0x00000152
		OnDiscovered_UnitName = 339, // 0x00000153
		OnDiscovered_UnitGuid = 340, // 0x00000154
		OnDiscovered_UnitMACAddress = 341, // 0x00000155
		OnDiscovered_UnitIP = 342, // 0x00000156
		OnDiscovered_UnitCommandPort = 343, // 0x00000157
		OnDiscovered_UnitSecureCommandPort = 344, // 0x00000158
		OnDiscovered_UnitDiscoveryPort = 345, // 0x00000159
		OnDiscovered_UnitExtensionType = 346, // 0x0000015a
		OnDiscovered_UnitProductType = 347, // 0x0000015b
		OnDiscovered_UnitProductTypeForAddUnit = 348, // 0x0000015c
		OnDiscovered_UnitManufacturer = 349, // 0x0000015d
		OnDiscovered_UnitSoftwareVersion = 350, // 0x0000015e
		OnDiscovered_UnitHardwareVersion = 351, // 0x0000015f
		OnDiscovered_UnitClass = 352, // 0x00000160
		OnDiscovered_UnitSSLStatus = 353, // 0x00000161
		OnDiscovered_UnitChangeIPSupported = 354, // 0x00000162
		OnDiscovered_UnitChangeDiscoveryPortSupported = 355, // 0x00000163
		OnDiscovered_UnitChangeCommandPortSupported = 356, // 0x00000164
		OnDiscovered_UnitRebootSupported = 357, // 0x00000165
		OnDiscovered_UnitIdentifySupported = 358, // 0x00000166
		OnDiscovered_UnitAddUnitSupported = 359, // 0x00000167
		OnDiscovered_UnitRemove = 360, // 0x00000168
		OnDiscovered_UnitAudioSupported = 361, // 0x00000169
		OnDiscovered_UnitSupportMinAuthScheme = 362, // 0x0000016a
		UnitPlayback_Supported = 363, // 0x0000016b
		UnitPlayback_MaxConcurrentConnections = 364, // 0x0000016c
		UnitPlayback_MaxConcurrentChannelConnections = 365, // 0x0000016d
		UnitPlayback_ConnectionType = 366, // 0x0000016e
		UnitPlayback_ControllerType = 367, // 0x0000016f
		UnitPlayback_TimeoutSecondsValue = 368, // 0x00000170
		UnitPlayback_FastForwardSupported = 369, // 0x00000171
		UnitPlayback_FastRewindSupported = 370, // 0x00000172
		UnitPlayback_SlowMotionSupported = 371, // 0x00000173
		UnitPlayback_FrameByFrameSupported = 372, // 0x00000174
		UnitPlayback_NextKeyframeSupported = 373, // 0x00000175
		UnitPlayback_PreviousKeyframeSupported = 374, // 0x00000176
		UnitPlayback_BookmarkSupported = 375, // 0x00000177
		UnitPlayback_ExportSupported = 376, // 0x00000178
		UnitPlayback_FileQuerySupported = 377, // 0x00000179
		UnitPlayback_SyncPlaybackSupported = 378, // 0x0000017a
		/// <summary>
		/// The Sequence_ members describe one recorded span returned by a playback query. EndOfList
		/// marks the last entry of a result set, and QueryContextId ties the entries to the query
		/// that produced them.
		/// </summary>
		UnitPlayback_Sequence_StartDateTime = 379, // 0x0000017b
		UnitPlayback_Sequence_EndDateTime = 380, // 0x0000017c
		UnitPlayback_Sequence_PlayerGuid = 381, // 0x0000017d
		UnitPlayback_Sequence_EndOfList = 382, // 0x0000017e
		UnitPlayback_Sequence_QueryContextId = 383, // 0x0000017f
		UnitPlayback_Sequence_ScanDaysOnly = 384, // 0x00000180
		UnitPlayback_Sequence_InputFileName = 385, // 0x00000181
		UnitPlayback_RTSPStreamURI = 386, // 0x00000182
		UnitPlayback_RTSPStreamTrack = 387, // 0x00000183
		UnitPlayback_RTSPCustomRequestHeader = 388, // 0x00000184
		UnitPlayback_VideoEncoderGuid = 389, // 0x00000185
		UnitPlayback_SeekTime = 390, // 0x00000186
		UnitPlayback_Forward = 391, // 0x00000187
		UnitPlayback_KeyFrameOnly = 392, // 0x00000188
		UnitPlayback_CompressionType = 393, // 0x00000189
		UnitPlayback_RtpTimeStampClock = 394, // 0x0000018a
		/// <summary>
		/// FirstRtpPacketTime and OK are what StartReplay reports back: the time of the first RTP
		/// packet and whether the replay started.
		/// </summary>
		UnitPlayback_OnStartReplay_FirstRtpPacketTime = 395, // 0x0000018b
		UnitPlayback_OnStartReplay_OK = 396, // 0x0000018c
		UnitSpecific_ServiceUriSupported = 397, // 0x0000018d
		UnitSpecific_ServiceUri = 398, // 0x0000018e
		UnitSpecific_LoginInfoSupported = 399, // 0x0000018f
		UnitSpecific_DynamicEncodersSupported = 400, // 0x00000190
		UnitSpecific_MaxDynamicEncoders = 401, // 0x00000191
		UnitSpecific_DynamicEncodersActivated = 402, // 0x00000192
		UnitSpecific_CodecMode = 403, // 0x00000193
		UnitSpecific_CodecModesSupported = 404, // 0x00000194
		UnitSpecific_GuidOverrideUsed = 405, // 0x00000195
		UnitSpecific_ControlPort = 406, // 0x00000196
		UnitSpecific_ControlPortSupported = 407, // 0x00000197
		UnitSpecific_License = 408, // 0x00000198
		UnitSpecific_LicenseRequired = 409, // 0x00000199
		UnitSpecific_VideoEncoderEnableable = 410, // 0x0000019a
		UnitSpecific_UnitNameSupported = 411, // 0x0000019b
		UnitSpecific_PathSupported = 412, // 0x0000019c
		UnitSpecific_Path = 413, // 0x0000019d
		UnitSpecific_UsernameSupported = 414, // 0x0000019e
		UnitSpecific_PasswordSupported = 415, // 0x0000019f
		UnitSpecific_LinkedDeviceIdSupported = 416, // 0x000001a0
		UnitSpecific_LinkedDeviceId = 417, // 0x000001a1
		/// <summary>
		/// The FileImport_ members configure importing recordings from files. AssumeDatesAsLocal
		/// pairs with its Supported flag just below it.
		/// </summary>
		FileImport_Path = 418, // 0x000001a2
		FileImport_DeleteOnSuccess = 419, // 0x000001a3
		FileImport_CollectionName = 420, // 0x000001a4
		FileImport_AssumeDatesAsLocal = 421, // 0x000001a5
		FileImport_AssumeDatesAsLocalSupported = 422, // 0x000001a6
		/// <summary>
		/// The FirmwareUpgrade_ members report the state and progress of an upgrade: whether it is
		/// supported, whether the file is accepted, upload and reboot progress, the upload result
		/// and completion.
		/// </summary>
		FirmwareUpgrade_IsCompleted = 423, // 0x000001a7
		FirmwareUpgrade_IsFileSupported = 424, // 0x000001a8
		FirmwareUpgrade_IsSupported = 425, // 0x000001a9
		FirmwareUpgrade_RebootProgress = 426, // 0x000001aa
		FirmwareUpgrade_UploadDelayProgress = 427, // 0x000001ab
		FirmwareUpgrade_UploadProgress = 428, // 0x000001ac
		FirmwareUpgrade_UploadResult = 429, // 0x000001ad
		/// <summary>
		/// These two members carry whole XML documents of driver video configuration and
		/// capabilities, rather than a single scalar value.
		/// </summary>
		DriverVideoXmlConfig = 430, // 0x000001ae
		DriverVideoXmlCaps = 431, // 0x000001af
		/// <summary>
		/// From here on, Internal_ members are used between the driver and its common layer. They
		/// continue the same number sequence, so the rule against renumbering applies to them as
		/// well.
		/// </summary>
		Internal_Unit_UniqueIdentifierUrl = 432, // 0x000001b0
		Internal_Unit_FamilyName = 433, // 0x000001b1
		Internal_Unit_IsPingUnitSupported = 434, // 0x000001b2
		Internal_Unit_DisableImageStabilisation = 435, // 0x000001b3
		Internal_Unit_PreventAttributesCgiCalls = 436, // 0x000001b4
		Internal_Unit_IsStreamUriSupported = 437, // 0x000001b5
		Internal_Unit_IsUniversalListenerSupported = 438, // 0x000001b6
		Internal_VideoInput_NumDesc = 439, // 0x000001b7
		/// <summary>
		/// Each Internal_ Min and Max pair bounds the public value of the same name. For example,
		/// Internal_VideoInput_Brightness_Min and Internal_VideoInput_Brightness_Max bound
		/// VideoInput_Brightness.
		/// </summary>
		Internal_VideoInput_Brightness_Min = 440, // 0x000001b8
		Internal_VideoInput_Brightness_Max = 441, // 0x000001b9
		Internal_VideoInput_Contrast_Min = 442, // 0x000001ba
		Internal_VideoInput_Contrast_Max = 443, // 0x000001bb
		Internal_VideoInput_Saturation_Min = 444, // 0x000001bc
		Internal_VideoInput_Saturation_Max = 445, // 0x000001bd
		Internal_VideoInput_Stream_Rtsp_Port = 446, // 0x000001be
		Internal_VideoInput_Stream_Rtsp_UriFormat = 447, // 0x000001bf
		Internal_VideoInput_Stream_Http_UriFormat = 448, // 0x000001c0
		/// <summary>
		/// NTSC and PAL each keep their own frame-rate and resolution lists.
		/// VideoInput_AnalogFormat decides which list applies.
		/// </summary>
		Internal_VideoInput_Stream_SupportedFrameRateList_NTSC = 449, // 0x000001c1
		Internal_VideoInput_Stream_SupportedFrameRateList_PAL = 450, // 0x000001c2
		Internal_VideoInput_Stream_Quality_Min = 451, // 0x000001c3
		Internal_VideoInput_Stream_Quality_Max = 452, // 0x000001c4
		Internal_VideoInput_Stream_NumDesc = 453, // 0x000001c5
		Internal_VideoInput_Codec_List = 454, // 0x000001c6
		Internal_VideoInput_Stream_Codec_SupportedProfiles = 455, // 0x000001c7
		Internal_VideoInput_Stream_SupportedResolutionList_NTSC = 456, // 0x000001c8
		Internal_VideoInput_Stream_SupportedResolutionList_PAL = 457, // 0x000001c9
		Internal_VideoInput_Stream_UseMpegTsDepacketizer = 458, // 0x000001ca
		Internal_VideoInput_Stream_UseMpegEsReorganizer = 459, // 0x000001cb
		Internal_SerialPort_UDP_Destination_Port = 460, // 0x000001cc
		Internal_SerialPort_TCP_Port = 461, // 0x000001cd
		Internal_PTZMotor_AbsoluteFocusSupported = 462, // 0x000001ce
		Internal_AudioInput_Stream_Rtsp_UriFormat = 463, // 0x000001cf
		Internal_AudioInput_Stream_Http_UriFormat = 464, // 0x000001d0
		/// <summary>
		/// Here Max comes before Min, unlike the video pairs above. Match pairs by name, not by
		/// position.
		/// </summary>
		Internal_AudioInput_Gain_Max = 465, // 0x000001d1
		Internal_AudioInput_Gain_Min = 466, // 0x000001d2
		Internal_AudioOutput_Volume_Max = 467, // 0x000001d3
		Internal_AudioOutput_Volume_Min = 468, // 0x000001d4
		Internal_AudioOutput_Stream_Http_UriFormat = 469, // 0x000001d5
		/// <summary>
		/// These members hold the tokens that name profiles and configurations on an ONVIF device.
		/// They are strings the device hands out and must be passed back unchanged.
		/// </summary>
		Internal_ONVIF_ProfileToken = 470, // 0x000001d6
		Internal_ONVIF_AudioInput_AECToken = 471, // 0x000001d7
		Internal_ONVIF_AudioInput_ASCToken = 472, // 0x000001d8
		Internal_ONVIF_AudioInput_SourceToken = 473, // 0x000001d9
		Internal_ONVIF_AudioOutput_ADCToken = 474, // 0x000001da
		Internal_ONVIF_AudioOutput_AOCToken = 475, // 0x000001db
		Internal_ONVIF_Discovery_Device_UUID = 476, // 0x000001dc
		Internal_ONVIF_VideoInput_VECToken = 477, // 0x000001dd
		Internal_ONVIF_VideoInput_VSCToken = 478, // 0x000001de
		Internal_ONVIF_VSToken = 479, // 0x000001df
		Internal_ONVIF_EntityToken = 480, // 0x000001e0
		Internal_ONVIF_EventsEnabled = 481, // 0x000001e1
		Internal_ONVIF_EventMechanism = 482, // 0x000001e2
		Internal_ONVIF_DeleteAllUnusedProfiles = 483, // 0x000001e3
		Internal_ONVIF_UseLegacyCapabilitiesRetriever = 484, // 0x000001e4
		Internal_Unit_PingUrl = 485, // 0x000001e5
		Internal_DefaultConfiguration = 486, // 0x000001e6
		Internal_Stream_UriFormat = 487, // 0x000001e7
		Internal_PtzMotor_PtzType = 488, // 0x000001e8
		Internal_ONVIF_QueryUnitForCompatibleVEC = 489, // 0x000001e9
		/// <summary>
		/// These Maximum* members cap how many entities of each kind the unit exposes.
		/// </summary>
		Internal_Unit_MaximumNumberOfVideoEncoders = 490, // 0x000001ea
		Internal_Unit_MaximumNumberOfVideoDecoders = 491, // 0x000001eb
		Internal_Unit_MaximumNumberOfAudioEncoders = 492, // 0x000001ec
		Internal_Unit_MaximumNumberOfAudioDecoders = 493, // 0x000001ed
		Internal_Unit_MaximumNumberOfInputPins = 494, // 0x000001ee
		Internal_Unit_MaximumNumberOfOutputPins = 495, // 0x000001ef
		Internal_Unit_MaximumNumberOfSerialPorts = 496, // 0x000001f0
		Internal_Unit_MaximumNumberOfPtzMotors = 497, // 0x000001f1
		Internal_Unit_AcceptGuidOverride = 498, // 0x000001f2
		Internal_Unit_Media2_Supported = 499, // 0x000001f3
		Internal_Linked_Entity_Guid = 500, // 0x000001f4
		Internal_PTZMotor_UseNormalizedSpeed = 501, // 0x000001f5
		Internal_ONVIF_GetCompatiblePtzConfigurationSupported = 502, // 0x000001f6
		Internal_ONVIF_SinglePtzToMultipleVideoSourcesMappingSupported = 503, // 0x000001f7
		Internal_VideoInput_OfflineRemoteChannel = 504, // 0x000001f8
		/// <summary>
		/// The profile, channel and entity numbers address one sub-entity of the unit when a
		/// parameter is read or written.
		/// </summary>
		Internal_ProfileNumber = 505, // 0x000001f9
		Internal_ChannelNumber = 506, // 0x000001fa
		Internal_EntityNumber = 507, // 0x000001fb
		Internal_Unit_Ping_Retries = 508, // 0x000001fc
		Internal_Event_UpdatePeriod = 509, // 0x000001fd
		Internal_ONVIF_ForceMulticastConfig = 510, // 0x000001fe
		Internal_ONVIF_GetVECOWithVECToken = 511, // 0x000001ff
		Internal_ONVIF_ForceMulticastTTL = 512, // 0x00000200
		Internal_VideoInput_UseLegacySamsungLens = 513, // 0x00000201
		Internal_VideoInput_SamsungLensId = 514, // 0x00000202
		Internal_VideoInput_PanamorphLensId = 515, // 0x00000203
		Internal_VideoInput_Stream_UseMpegTsPrivateData = 516, // 0x00000204
		Internal_Network_EncryptionType = 517, // 0x00000205
		Internal_GUCT_SetConfigWithoutRestart = 518, // 0x00000206
		Internal_VideoInput_Stream_MulticastEncryptionOnUnitSupported = 519, // 0x00000207
		/// <summary>
		/// Highest value defined so far; the next new member takes 521.
		/// </summary>
		Internal_Unit_UseSSL = 520, // 0x00000208
	}
}

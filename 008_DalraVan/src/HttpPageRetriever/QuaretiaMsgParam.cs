namespace DalraVan.HttpPageRetriever
{
    /// <summary>
    /// Параметры, которые могут быть переданы в Quaretia HTTP сообщения
    /// </summary>
    internal enum QuaretiaMsgParam
    {
        /// <summary>
        /// Values from 3 onward are implicitly numbered in declaration order, so inserting a member
        /// shifts every later value. Each new member also needs a mapping in
        /// QuaretiaParamsConverter.Init.
        /// </summary>
        Unknown = 0, 

        // Error Parameters
        /// <summary>
        /// Код ошибки
        /// </summary>
        ErrorCode = 1, 

        /// <summary>
        /// Сообщение об ошибке
        /// </summary>
        ErrorMsg = 2, 

        Action, 
        AutoFocus, 
        BitRate, 
        BitRateMax, 
        Brand, 
        Codec, 
        ClearPreset, 
        Control, 
        CPanTiltMove, 
        CZoomMove, 
        Enable, 
        Firmware, 
        FrameRate, 
        GetPosition, 
        GopSize, 
        GotoPreset, 
        Group, 
        H264Type, 
        IpAddress, 
        MacAddress, 
        MemorizePattern, 
        ModelName, 
        NbRtspChannels, 
        NbRtspServers, 
        NbVideoEncoders, 
        NbVideoStreams, 
        PacketSize, 
        Pan, 
        Port, 
        PtzCam, 
        PtzId, 
        Quality, 
        Query, 
        Resolution, 
        RunPattern, 
        SetPreset, 
        StepMove, 
        StopPattern, 
        StreamName, 
        Tilt, 
        VideoFormat, 
        Zoom
    }
}

namespace NextivaWS {


    /// <summary>Callback to initiate asynchronous Nextiva server call.</summary>
    /// <remarks>Callback may be either called immediately, or queued for execution later on,
    /// not necessarily even on a different thread. Using callbacks and
    /// asynchronous calls helps to avoid unnecessary server request blocking.
    /// Callbacks are usually kicked off from unique server request thread.
    /// This arrangement also eliminates any concurrency in Nextiva plug-in
    /// and helps to avoid questions about thread safety of Nextiva plug-in itself.</remarks>
    /// <param name="sender">client proxy object.</param>
    public delegate void CallAsyncMethodHandler(object sender);




    /// <summary>Status of video signal for a camera.</summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="CameraStatusVideoSignalStates", Namespace="http://schemas.syravex.com/2010/04/12/NextivaWS/")]
    public enum CameraStatusVideoSignalStates : int {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Unknown = -1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        NoVideoSignal = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ColorVideoSignal = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        BlackAndWhiteVideoSignal = 2,
    }
}

/*
 * Drives a camera through the WVHttp layer. Public requests become commands on the inherited
 * queue, and the layer's callbacks become .NET events. Public methods only wrap their arguments in
 * a ControlCommand and enqueue it under lockObject; the matching protected command method makes
 * the intelligentWVHttp call. registerDelegate points the layer's completion and error slots at
 * the protected callbacks, which raise events and can enqueue follow-up commands. StartUp arms
 * one-shot flags: opening the server leads to the info stream, the first session change starts
 * video, and the first claim sends an RMeta control request. Stop undoes this and clears the
 * flags.
 */
using System;
using System.Windows.Threading;
using Selnevel.Common.NetWork.WVHttp;
using Selnevel.Intelligent.NetWork.WVHttp;

namespace Selnevel.Intelligent.Control
{
    /// <summary>
    /// Each public request method takes lockObject around the enqueue, and the callbacks take it
    /// again when they enqueue follow-up commands, so callers and callbacks share one command
    /// queue.
    /// </summary>
    public class WVHttpController : AbstractThread
    {
        public event EventHandler<EventArgs> OpenCgiCompletedEventHandler;
        public event EventHandler<EventArgs> ChangeSessionCompletedEventHandler;
        public event EventHandler<ClaimCompletedEventArgs> ClaimCompletedEventHandler;
        public event EventHandler<EventArgs> YieldCompletedEventHandler;
        public event EventHandler<ControlCameraEventArgs> ControlCompletedEventHandler;
        public event EventHandler<GetImageCompletedEventArgs> GetImageCompletedEventHandler;
        public event EventHandler<PseudoControlCompletedEventArgs> PseudoControlCompletedEventHandler;

        public event EventHandler<NetworkExceptionEventArgs> NetworkExceptionEventHandler;
        public event EventHandler<NetworkExceptionEventArgs> PseudoExceptionEventHandler;
        public event EventHandler<NetworkExceptionEventArgs> ControlExceptionEventHandler;
        public event EventHandler<NetworkExceptionEventArgs> ChangeSessionExceptionEventHandler;
        public event EventHandler<CameraInformationCompletedEventArgs> CameraInformationCompletedEventHandler;

        public event EventHandler<NetworkExceptionEventArgs> ControlRightExceptionEventHandler;


        /// <summary>
        /// Given in the constructor and used by every command, callback and teardown step. It can
        /// only be replaced from a subclass.
        /// </summary>
        public IntelligentWVHttp intelligentWVHttp
        {
            get;
            protected set;
        }

        public int ImageWidth
        {
            get;
            set;
        }

        public int ImageHeight
        {
            get;
            set;
        }

        /// <summary>
        /// These startup flags are volatile because they are read and cleared in callbacks outside
        /// the lock (changeSessionCompleted, claimCompleted) and written by StartUp and Stop.
        /// isStartUpClaim and isStartUpSession are only set, cleared and exposed here; nothing in
        /// this class branches on them.
        /// </summary>
        protected volatile bool isStartUpClaim;
        protected volatile bool isStartUpControl;
        private volatile bool isStartUpSession;
        public bool IsStartUpSession
        {
            get { return this.isStartUpSession; }
            set { this.isStartUpSession = value; }
        }
        private volatile bool isStartUpVideo;
        /// <summary>
        /// Read-only from outside: only StartUp, Stop and changeSessionCompleted change it.
        /// </summary>
        public bool IsStartUpVideo
        {
            get { return this.isStartUpVideo; }
        }
        public bool IsStartUpClaim
        {
            get { return this.isStartUpClaim; }
            set { this.isStartUpClaim = value; }
        }

        public WVHttpController(IntelligentWVHttp intelligentWVHttp)
        {
            this.intelligentWVHttp = intelligentWVHttp;
        }

        /// <summary>
        /// Returns at once unless the base reports isRunning, so a second Stop does nothing. Both
        /// streams are stopped before the camera server is closed. Clearing the flags means a later
        /// StartUp re-arms the one-shot chaining.
        /// </summary>
        public override void Stop()
        {
            bool exec = base.isRunning;
            if (!exec) { return; }

            base.Stop();
            this.stopVideoCgi();
            this.stopInfoCgi();
            this.intelligentWVHttp.CloseCameraServer();
            this.isStartUpClaim = false;
            this.isStartUpControl = false;
            this.isStartUpSession = false;
            this.isStartUpVideo = false;
        }

        /// <summary>
        /// The flags are set before the open command is queued, inside the same lock, so the
        /// callbacks that follow the open already see them armed.
        /// </summary>
        public void StartUp()
        {
            lock (lockObject)
            {
                this.isStartUpClaim = true;
                this.isStartUpControl = true;
                this.isStartUpSession = true;
                this.isStartUpVideo = true;

                ControlCommand command = new ControlCommand(openCgiCommand, null);
                commandQueue.Enqueue(command);
            }
        }
        /// <summary>
        /// Queues the same info-stream command that openCgiCompleted queues after every successful
        /// open.
        /// </summary>
        public void StartInfo()
        {
            lock (lockObject)
            {
                ControlCommand command = new ControlCommand(this.startInfoCgiCommand, EventArgs.Empty);
                commandQueue.Enqueue(command);
            }
        }
		
		/// <summary>
		/// The parameter travels inside a ChangeSessionEventArgs, so changeSessionCommand can
		/// unpack it when the command runs.
		/// </summary>
		public void ChangeSession(ControlSessionParameter sessionParam)
        {
            lock (lockObject)
            {
                ChangeSessionEventArgs args = new ChangeSessionEventArgs(sessionParam);
                ControlCommand command = new ControlCommand(changeSessionCommand, args);
                commandQueue.Enqueue(command);
            }
        }

        /// <summary>
        /// Queued with null args; claimCommand ignores its arguments.
        /// </summary>
        public void ClaimCameraControlRight()
        {
            lock (lockObject)
            {
                ControlCommand command = new ControlCommand(this.claimCommand, null);
                commandQueue.Enqueue(command);
            }
        }

        public void YieldCameraControlRight()
        {
            lock (lockObject)
            {
                ControlCommand command = new ControlCommand(this.yieldCommand, null);
                commandQueue.Enqueue(command);
            }
        }

        public void ControlCamera(ControlCameraParameter controlCameraParameter)
        {
            lock (lockObject)
            {
                ControlCameraEventArgs args = new ControlCameraEventArgs(controlCameraParameter);
                ControlCommand command = new ControlCommand(this.controlCommand, args);
                commandQueue.Enqueue(command);
            }
        }

        /// <summary>
        /// The parameter is wrapped in a PseudoControlEventArgs, which startPseudoControl unpacks.
        /// </summary>
        public void PseudoControl(PseudoParameter pseudoParameter)
        {
            lock (lockObject)
            {
                PseudoControlEventArgs args = new PseudoControlEventArgs(pseudoParameter);
                ControlCommand command = new ControlCommand(this.startPseudoControl, args);
                commandQueue.Enqueue(command);
            }
        }

        /// <summary>
        /// Each of the layer's callback slots holds a single delegate that is assigned, not added.
        /// Calling this again overwrites rather than duplicates the wiring.
        /// </summary>
        protected override void registerDelegate()
        {
            intelligentWVHttp.OpenCameraServerCompleted = openCgiCompleted;
            intelligentWVHttp.GetCameraInformationStreamCompleted = cameraInformationCompleted;
            intelligentWVHttp.ChangeSessionCompleted = changeSessionCompleted;
            intelligentWVHttp.ClaimCameraControlRightCompleted = claimCompleted;
            intelligentWVHttp.YieldCameraControlRightCompleted = yieldCompleted;
            intelligentWVHttp.ControlCameraCompleted = controlCompleted;
            intelligentWVHttp.ReceiveVideoStreamImageCompleted = getImageCompleted;
            intelligentWVHttp.PseudoCompleted = pseudoControlCompleted;

            // Session, video-stream and info-stream errors all go to networkErrorOccured. A
            // NetworkExceptionEventHandler subscriber can only tell them apart by the exception
            // itself.
            intelligentWVHttp.ControlSessionExcept = networkErrorOccured;
            intelligentWVHttp.ReceiveVideoStreamExcept = networkErrorOccured;
            intelligentWVHttp.ChangeSessionExcept = changeSessionErrorOccured;
            intelligentWVHttp.GetCameraInformationStreamExcept = networkErrorOccured;
            intelligentWVHttp.PseudoExcept = pseudoErrorOccured;
            intelligentWVHttp.ControlCameraExcept = controlErrorOccured;
            intelligentWVHttp.ControlRightExcept = controlRightErrorOccured;
        }

        /// <summary>
        /// Clears the same fifteen slots registerDelegate sets, so the layer stops calling back
        /// into this controller.
        /// </summary>
        protected override void unregisterDelegate()
        {
            intelligentWVHttp.OpenCameraServerCompleted = null;
            intelligentWVHttp.GetCameraInformationStreamCompleted = null;
            intelligentWVHttp.ChangeSessionCompleted = null;
            intelligentWVHttp.ClaimCameraControlRightCompleted = null;
            intelligentWVHttp.YieldCameraControlRightCompleted = null;
            intelligentWVHttp.ControlCameraCompleted = null;
            intelligentWVHttp.ReceiveVideoStreamImageCompleted = null;
            intelligentWVHttp.PseudoCompleted = null;

            intelligentWVHttp.ControlSessionExcept = null;
            intelligentWVHttp.ReceiveVideoStreamExcept = null;
            intelligentWVHttp.ChangeSessionExcept = null;
            intelligentWVHttp.GetCameraInformationStreamExcept = null;
            intelligentWVHttp.PseudoExcept = null;
            intelligentWVHttp.ControlCameraExcept = null;
            intelligentWVHttp.ControlRightExcept = null;
        }

        /// <summary>
        /// Ignores its sender and args and always opens in RemoteCapture mode with a fixed 480 by
        /// 270 video type. ImageWidth and ImageHeight are not consulted.
        /// </summary>
        protected void openCgiCommand(object sender, EventArgs args)
        {
            ControlSessionParameter param = new ControlSessionParameter
            {
                OpnType = ControlSessionParameter.OpenType.RemoteCapture,
                VidType = new VideoType
                {
                    Width = 480,
                    Height = 270,
                }
            };
            intelligentWVHttp.OpenCameraServer(param);
        }

        /// <summary>
        /// Subscribers are told first, then the info-stream start is queued. This happens on every
        /// successful open, not only the open queued by StartUp.
        /// </summary>
        protected void openCgiCompleted()
        {
            if(null != this.OpenCgiCompletedEventHandler)
            {
                this.OpenCgiCompletedEventHandler(this, EventArgs.Empty);
            }

            lock (lockObject)
            {
                ControlCommand command = new ControlCommand(this.startInfoCgiCommand, EventArgs.Empty);
                commandQueue.Enqueue(command);
            }
        }

        protected void startInfoCgiCommand(object sender, EventArgs args)
        {
            // The null first argument and the 30 are passed through unchanged to the layer.
            intelligentWVHttp.StartGetCameraInformation(null, CameraInformation.CameraInformationType.Info, 30);
        }

        /// <summary>
        /// Nothing is allocated when no one subscribes; the camera information is wrapped only for
        /// dispatch.
        /// </summary>
        protected void cameraInformationCompleted(CameraInformation cameraInfo)
        {
            if (null != this.CameraInformationCompletedEventHandler)
            {
                // Event dispatch
                var completeEvent = new CameraInformationCompletedEventArgs(cameraInfo);
                this.CameraInformationCompletedEventHandler(this, completeEvent);
            }
        }

        protected void stopInfoCgi()
        {
            intelligentWVHttp.StopGetCameraInformationStream();
        }

        /// <summary>
        /// A wrong or null args type makes this return without contacting the camera, unlike
        /// controlCommand, which throws.
        /// </summary>
        protected void changeSessionCommand(object sender, EventArgs args)
        {
            ChangeSessionEventArgs eventArgs = args as ChangeSessionEventArgs;
            if (eventArgs == null) { return; }

            intelligentWVHttp.ChangeSession(eventArgs.SessionParam);
        }

        /// <summary>
        /// The event passes null instead of EventArgs.Empty, so handlers must not read its args.
        /// </summary>
        protected void changeSessionCompleted(SessionInformation sessionInfo)
        {
            if (null != this.ChangeSessionCompletedEventHandler)
            {
                this.ChangeSessionCompletedEventHandler(this, null);
            }

            // Only the first session change after StartUp starts video. The flag is cleared before
            // the command is queued, so later session changes never restart the stream.
            if (this.isStartUpVideo)
            {
                this.isStartUpVideo = false;

                lock (lockObject)
                {
                    ControlCommand command = new ControlCommand(this.startVideoCgiCommand, EventArgs.Empty);
                    commandQueue.Enqueue(command);
                }
            }
        }

        protected void claimCommand(object sender, EventArgs args)
        {
           intelligentWVHttp.ClaimCameraControlRight();
        }

        /// <summary>
        /// A null response would throw from Contains before any event is raised.
        /// </summary>
        protected void claimCompleted(String responseValue)
        {
            // Success means the text contains "enabled" anywhere; a response without that
            // substring gives false.
            bool isSuccess = responseValue.Contains("enabled") ? true : false;

            // Runs whether or not the claim succeeded, and only on the first claim completion
            // after StartUp.
            if(this.isStartUpControl)
            {
                this.isStartUpControl = false;

                lock (lockObject)
                {
                    ControlCameraParameter cameraParam = new ControlCameraParameter();
                    // This is the only field set on the parameter; the rest keep their defaults.
                    cameraParam.RMeta = 1;
                    ControlCameraEventArgs eventArgs = new ControlCameraEventArgs(cameraParam);
                    ControlCommand command = new ControlCommand(this.controlCommand, eventArgs);
                    commandQueue.Enqueue(command);
                }
            }

            // Subscribers hear the claim result only after the follow-up control command is
            // queued.
            ClaimCompletedEventArgs args = new ClaimCompletedEventArgs(isSuccess);
            if( null != this.ClaimCompletedEventHandler)
            {
                this.ClaimCompletedEventHandler(this, args);
            }
        }

        protected void yieldCommand(object sender, EventArgs args)
        {
            intelligentWVHttp.YieldCameraControlRight();
        }

        protected void yieldCompleted()
        {
            if (null != this.YieldCompletedEventHandler)
            {
                this.YieldCompletedEventHandler(this, null);
            }
        }

        protected void controlRightErrorOccured(Exception exception)
        {
            if (null != this.ControlRightExceptionEventHandler)
            {
                var exceptionEvent = new NetworkExceptionEventArgs(exception);
                this.ControlRightExceptionEventHandler(this, exceptionEvent);
            }
        }

        /// <summary>
        /// Throws when args is not a ControlCameraEventArgs. The claimCompleted path always builds
        /// one, and so does ControlCamera.
        /// </summary>
        protected void controlCommand(object sender, EventArgs args)
        {
            ControlCameraEventArgs eventArgs = args as ControlCameraEventArgs;

            if (null == eventArgs)
            {
                throw new ArgumentOutOfRangeException("args is not ControlCameraEventArgs.");
            }

            intelligentWVHttp.ControlCamera(eventArgs.ControlCamaraParam);
        }

        /// <summary>
        /// The parameter the layer reports back is wrapped in a new ControlCameraEventArgs, the
        /// same type ControlCamera uses for requests.
        /// </summary>
        protected void controlCompleted(ControlCameraParameter cameraParam)
        {
            if (null != this.ControlCompletedEventHandler)
            {
                ControlCameraEventArgs args = new ControlCameraEventArgs(cameraParam);
                this.ControlCompletedEventHandler(this, args);
            }
        }

        protected void controlErrorOccured(Exception exception)
        {
            if (null != this.ControlExceptionEventHandler)
            {
                NetworkExceptionEventArgs args = new NetworkExceptionEventArgs(exception);
                this.ControlExceptionEventHandler(this, args);
            }
        }

        /// <summary>
        /// Starts the stream with a default VideoStreamParameter. It is queued only from
        /// changeSessionCompleted, after a session change while isStartUpVideo is set.
        /// </summary>
        protected void startVideoCgiCommand(object sender, EventArgs args)
        {
            intelligentWVHttp.StartReceiveVideoStream(new VideoStreamParameter());
        }

        /// <summary>
        /// The image bytes are forwarded untouched; no decoding or size check happens here.
        /// </summary>
        protected void getImageCompleted(Byte[] imageData)
        {
            if (null != this.GetImageCompletedEventHandler)
            {
                GetImageCompletedEventArgs args = new GetImageCompletedEventArgs(imageData);
                this.GetImageCompletedEventHandler(this, args);
            }
        }

        /// <summary>
        /// Called by Stop before the camera server is closed.
        /// </summary>
        protected void stopVideoCgi()
        {
            intelligentWVHttp.StopReceiveVideoStream();
        }

        /// <summary>
        /// Like changeSessionCommand, a wrong args type is dropped silently.
        /// </summary>
        protected void startPseudoControl(object sender, EventArgs args)
        {
            PseudoControlEventArgs eventArgs = args as PseudoControlEventArgs;
            if (eventArgs == null) { return; }

            intelligentWVHttp.PseudoControl(eventArgs.PseudoParam);
        }

        /// <summary>
        /// The response is checked only when someone subscribes, so with no subscriber even a null
        /// response does not throw.
        /// </summary>
        protected void pseudoControlCompleted(String responseValue)
        {
            if(null != this.PseudoControlCompletedEventHandler)
            {
                var isSuccess = checkResponseValue(responseValue);
                PseudoControlCompletedEventArgs args = new PseudoControlCompletedEventArgs(isSuccess);
                this.PseudoControlCompletedEventHandler(this, args);
            }
        }

        protected void pseudoErrorOccured(Exception exception)
        {
            if(null != this.PseudoExceptionEventHandler)
            {
                NetworkExceptionEventArgs args = new NetworkExceptionEventArgs(exception);
                this.PseudoExceptionEventHandler(this, args);
            }
        }

        /// <summary>
        /// Shared by three error sources in registerDelegate.
        /// </summary>
        protected void networkErrorOccured(Exception exception)
        {
            if (null != this.NetworkExceptionEventHandler)
            {
                NetworkExceptionEventArgs args = new NetworkExceptionEventArgs(exception);
                this.NetworkExceptionEventHandler(this, args);
            }
        }

        protected void changeSessionErrorOccured(Exception exception)
        {
            if (null != this.ChangeSessionExceptionEventHandler)
            {
                NetworkExceptionEventArgs args = new NetworkExceptionEventArgs(exception);
                this.ChangeSessionExceptionEventHandler(this, args);
            }
        }

        /// <summary>
        /// A plain substring test: "status=100" and "1000" both give true, and a null response
        /// throws.
        /// </summary>
        protected static bool checkResponseValue(string responseValue)
        {
            return responseValue.Contains("100");
        }
    }

    /// <summary>
    /// Carries a ControlSessionParameter from ChangeSession to changeSessionCommand inside the
    /// queued command.
    /// </summary>
    public class ChangeSessionEventArgs : EventArgs
    {
        public ControlSessionParameter SessionParam
        {
            get;
            set;
        }

        public ChangeSessionEventArgs(ControlSessionParameter sessionParam)
        {
            this.SessionParam = sessionParam;
        }
    }
}

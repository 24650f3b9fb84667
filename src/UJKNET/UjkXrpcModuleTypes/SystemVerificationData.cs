namespace UJKNET.UjkXrpcModuleTypes
{
    // Operator switches and timeouts for checks made during matching and battle (0 or false = off).
    public class SystemVerificationData
    {
        public int loadStageWait1;
        public int loadStageWait2;
        public int battleSyncTimeoutHost;
        public int battleSyncTimeoutClient;
        public bool disconnectInvalidCommandHost;
        public bool disconnectInvalidCommandClient;
        public bool phaseCheckNormal;
        public bool phaseCheckEntryDemoExit;
    }
}

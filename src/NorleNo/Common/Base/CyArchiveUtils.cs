namespace NorleNo.Common.Base
{
    /// <summary>
    /// This interface provides the client a mechanism to know when instance de-serialization is done.
    /// This is an opportunity to post process instances.
    /// </summary>
    public interface ICyArchiverHooks
    {
        /// <param name="inst"></param>
        /// <param name="cd"></param>
        void BeforeSerializationHook(CyInstanceDesc inst, CyClassDesc cd);

        /// <summary>
        /// This is called on a class member instance after all members have been deserialized.
        /// </summary>
        /// <param name="inst"></param>
        /// <param name="oldCD">
        /// If not null, this gives the class description as stored in the archive file.
        /// Is also passed to instance members
        /// </param>
        void DeserializationFixup(CyInstanceDesc inst, CyClassDesc oldCD);
    }

    /// <summary>
    /// V2 hooks take the archiver itself, so an implementation can reach its state before and after
    /// serialization.
    /// </summary>
    public interface ICyArchiverHooksV2
    {
        void BeforeSerializationHookV2(CyArchiver ar);
        void AfterSerializationHookV2(CyArchiver ar);
        void DeserializationFixupV2(CyInstanceDesc inst, CyClassDesc oldCD);
    }
}

/*
 * Drives the native address engine through a handle. create() gives a non-owning wrapper, or null
 * when the native side returns no pointer. init(), open() and process() each return the native
 * status cast to processStatus. process() passes on only the handles of the input record, the
 * process list and the result object. Dispose frees nothing and zeroes the handle, as it does for
 * the process list, so close(), shutdown() and destroy() have to run before it, or they reach the
 * native side with a zero handle.
 */
namespace com.wellera {
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Wrapper around the native engine: init() with the reference data folder, open() a session,
/// process() input records into results, then close(), shutdown() and destroy(). Ownership follows
/// the input record: create() wrappers are non-owning.
/// </summary>
public class solbelixServer : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal solbelixServer(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(solbelixServer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          throw new MethodAccessException("C++ destructor does not have public access");
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public static solbelixServer create() {
    IntPtr cPtr = welleraPINVOKE.solbelixServer_create();
    solbelixServer ret = (cPtr == IntPtr.Zero) ? null : new solbelixServer(cPtr, false);
    return ret;
  }

  /// <summary>
  /// A null server, or one that has already been disposed, reaches the native call as a zero
  /// handle.
  /// </summary>
  public static void destroy(solbelixServer pServer) {
    welleraPINVOKE.solbelixServer_destroy(solbelixServer.getCPtr(pServer));
  }

  public virtual processStatus init(string dataPath) {
    processStatus ret = (processStatus)welleraPINVOKE.solbelixServer_init(swigCPtr, dataPath);
    return ret;
  }

  public virtual processStatus open() {
    processStatus ret = (processStatus)welleraPINVOKE.solbelixServer_open(swigCPtr);
    return ret;
  }

  public virtual processStatus process(solbelixInputRecord input, solbelixProcessList processList, solbelixProcessResult result) {
    // A null argument is passed as a zero handle through its class's getCPtr, so the native side
    // receives a null pointer instead of a .NET exception being thrown.
    processStatus ret = (processStatus)welleraPINVOKE.solbelixServer_process(swigCPtr, solbelixInputRecord.getCPtr(input), solbelixProcessList.getCPtr(processList), solbelixProcessResult.getCPtr(result));
    return ret;
  }

  public virtual string getLastError() {
    string ret = welleraPINVOKE.solbelixServer_getLastError(swigCPtr);
    return ret;
  }

  public virtual void close() {
    welleraPINVOKE.solbelixServer_close(swigCPtr);
  }

  public virtual void shutdown() {
    welleraPINVOKE.solbelixServer_shutdown(swigCPtr);
  }

}

} // namespace com.wellera

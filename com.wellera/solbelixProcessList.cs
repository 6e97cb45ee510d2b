/*
 * Wraps a native list of processing steps behind a handle: create() gets the list from the native
 * library and wraps it without ownership, add() appends a named process with its options, and
 * destroy() frees the native list. Dispose never frees native memory, so destroy() has to be
 * called, and before Dispose, because Dispose zeroes the handle that destroy() passes on.
 */
namespace com.wellera {
using System;
using System.Runtime.InteropServices;

/// <summary>
/// The processes a record goes through, each with its options, in the order added. Ownership
/// follows the input record: create() wrappers are non-owning.
/// </summary>
public class solbelixProcessList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal solbelixProcessList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(solbelixProcessList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// A wrapper marked as owning throws here instead of freeing anything, while a non-owning one
  /// only drops its handle.
  /// </summary>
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

  public static solbelixProcessList create() {
    IntPtr cPtr = welleraPINVOKE.solbelixProcessList_create();
    solbelixProcessList ret = (cPtr == IntPtr.Zero) ? null : new solbelixProcessList(cPtr, false);
    return ret;
  }

  public static void destroy(solbelixProcessList pProcessList) {
    welleraPINVOKE.solbelixProcessList_destroy(solbelixProcessList.getCPtr(pProcessList));
  }

  public virtual void add(string processName, solbelixProcessOptions options) {
    welleraPINVOKE.solbelixProcessList_add(swigCPtr, processName, solbelixProcessOptions.getCPtr(options));
  }

}

} // namespace com.wellera

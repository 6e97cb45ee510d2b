/*
 * Wraps a native input record behind a pointer handle so callers can write, read and clear named
 * string fields across the interop boundary. create() obtains the native object, and get, set and
 * clear all act on the one shared handle. The static destroy() hands the object back to the native
 * side, while Dispose only forgets the managed handle.
 */
namespace com.wellera {
using System;
using System.Runtime.InteropServices;

public class solbelixInputRecord : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal solbelixInputRecord(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(solbelixInputRecord obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  public virtual void Dispose() {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // Reached only when the wrapper owns native memory; the flag is cleared first, so a
          // second Dispose skips this branch and zeroes the handle.
          throw new MethodAccessException("C++ destructor does not have public access");
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      GC.SuppressFinalize(this);
    }
  }

  public static solbelixInputRecord create() {
    IntPtr cPtr = welleraPINVOKE.solbelixInputRecord_create();
    // A zero pointer yields null; otherwise the wrapper is marked non-owning, so releasing the
    // native object is left to destroy().
    solbelixInputRecord ret = (cPtr == IntPtr.Zero) ? null : new solbelixInputRecord(cPtr, false);
    return ret;
  }

  public static void destroy(solbelixInputRecord pInputRecord) {
    welleraPINVOKE.solbelixInputRecord_destroy(solbelixInputRecord.getCPtr(pInputRecord));
  }

  public virtual string get(string field) {
    string ret = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.GetEncoding(1252).GetBytes(welleraPINVOKE.solbelixInputRecord_get(swigCPtr, field)));
    return ret;
  }

  public virtual void set(string field, string value) {
    // Each UTF-8 byte of the value becomes one code page 1252 char, so "é" (bytes C3 A9) travels
    // as two chars; get() turns the bytes back into UTF-8 text.
    welleraPINVOKE.solbelixInputRecord_set(swigCPtr, field, new string((System.Text.Encoding.GetEncoding(1252).GetChars(System.Text.Encoding.UTF8.GetBytes(value)))));
  }

  public virtual void clear() {
    welleraPINVOKE.solbelixInputRecord_clear(swigCPtr);
  }

}

} // namespace com.wellera

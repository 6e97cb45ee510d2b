/*
 * Exposes the outcome of a native processing run through a pointer handle: an overall status,
 * error text and accuracy code, plus records that each hold fields reached by position or by name.
 * Per-field queries return the value, a status, a confidence, extra info and a match score, and
 * getMatchInfo wraps further per-record detail. Record and field numbers go straight to the native
 * calls as unsigned ints with no range check on the managed side. As in the sibling wrappers,
 * create() gives a non-owning wrapper and destroy() releases the native object.
 */
namespace com.wellera {
using System;
using System.Runtime.InteropServices;

public class solbelixProcessResult : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  internal solbelixProcessResult(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(solbelixProcessResult obj) {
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

  public static solbelixProcessResult create() {
    IntPtr cPtr = welleraPINVOKE.solbelixProcessResult_create();
    // Non-owning like the other create() methods, so Dispose here zeroes the handle without
    // throwing.
    solbelixProcessResult ret = (cPtr == IntPtr.Zero) ? null : new solbelixProcessResult(cPtr, false);
    return ret;
  }

  public static void destroy(solbelixProcessResult pProcessResult) {
    welleraPINVOKE.solbelixProcessResult_destroy(solbelixProcessResult.getCPtr(pProcessResult));
  }

  public virtual processStatus getStatus() {
    // Casting an int to an enum in C# does not check it, so a native value with no matching
    // processStatus member still comes back without error.
    processStatus ret = (processStatus)welleraPINVOKE.solbelixProcessResult_getStatus(swigCPtr);
    return ret;
  }

  public virtual string getLastError() {
    string ret = welleraPINVOKE.solbelixProcessResult_getLastError(swigCPtr);
    return ret;
  }

  public virtual uint getCount() {
    uint ret = welleraPINVOKE.solbelixProcessResult_getCount(swigCPtr);
    return ret;
  }

  public virtual uint getFieldCount(uint record) {
    uint ret = welleraPINVOKE.solbelixProcessResult_getFieldCount(swigCPtr, record);
    return ret;
  }

  public virtual string getFieldName(uint record, uint field) {
    string ret = welleraPINVOKE.solbelixProcessResult_getFieldName(swigCPtr, record, field);
    return ret;
  }

  public virtual string getField(uint record, uint field) {
    // Only the field value getters reverse the UTF-8 to code page 1252 carrying; getFieldName,
    // getLastError, getFieldInfo and getAccuracyCode return the native string unchanged.
    string ret = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.GetEncoding(1252).GetBytes(welleraPINVOKE.solbelixProcessResult_getField__SWIG_0(swigCPtr, record, field)));
    return ret;
  }

  public virtual string getField(uint record, string field) {
    // Same re-encoding as the positional overload, with the field picked by name instead of index.
    string ret = System.Text.Encoding.UTF8.GetString(System.Text.Encoding.GetEncoding(1252).GetBytes(welleraPINVOKE.solbelixProcessResult_getField__SWIG_1(swigCPtr, record, field)));
    return ret;
  }

  public virtual fieldStatus getFieldStatus(uint record, string field) {
    // Like getStatus, the native int is cast unchecked, so any returned value becomes a
    // fieldStatus.
    fieldStatus ret = (fieldStatus)welleraPINVOKE.solbelixProcessResult_getFieldStatus(swigCPtr, record, field);
    return ret;
  }

  public virtual int getFieldConfidence(uint record, string field) {
    int ret = welleraPINVOKE.solbelixProcessResult_getFieldConfidence(swigCPtr, record, field);
    return ret;
  }

  public virtual string getFieldInfo(uint record, string field) {
    string ret = welleraPINVOKE.solbelixProcessResult_getFieldInfo(swigCPtr, record, field);
    return ret;
  }

  public virtual float getFieldMatchscore(uint record, string field) {
    float ret = welleraPINVOKE.solbelixProcessResult_getFieldMatchscore(swigCPtr, record, field);
    return ret;
  }

  public virtual solbelixMatchInfo getMatchInfo(uint record) {
    // Unlike create(), this wrapper is built with ownership set to true, a new one is made on
    // every call, and the returned pointer is not tested for zero.
    solbelixMatchInfo ret = new solbelixMatchInfo(welleraPINVOKE.solbelixProcessResult_getMatchInfo(swigCPtr, record), true);
    return ret;
  }

  public virtual string getAccuracyCode() {
    string ret = welleraPINVOKE.solbelixProcessResult_getAccuracyCode(swigCPtr);
    return ret;
  }
}

} // namespace com.wellera

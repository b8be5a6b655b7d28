/*
 * Marshaling helpers: a context that disposes the IDisposable objects registered in its cleanup
 * list, and two owners of native memory, a raw buffer freed through PInvokeTypes.Free and a UTF-16
 * copy of a managed string in HGLOBAL memory. Each owner frees its memory from Dispose, or from
 * its finalizer if it was never disposed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;

namespace msclr.interop
{
    internal class context_node_base
    {
        public context_node_base()
        {
        }

        /// <summary>
        /// The field is static, so every node type deriving from this class shares this one value.
        /// </summary>
        public static bool _Needs_Context = true;
    }

    internal class marshal_context : IDisposable
    {
        /// <summary>
        /// Entries are disposed in insertion order, and entries that are not IDisposable are
        /// skipped.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

        public marshal_context()
        {
        }

        private void CleanUp()
        {
            // Dispose managed objects
            foreach (object o in _clean_up_list)
            {
                // The as cast yields null for null entries and for non-disposable objects, and
                // both are skipped.
                IDisposable disposable_object = o as IDisposable;
                if (disposable_object != null)
                {
                    disposable_object.Dispose();
                }
            }
        }

        /// <summary>
        /// Nothing runs when disposing is false, and marshal_context has no finalizer, so cleanup
        /// happens only through Dispose().
        /// </summary>
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {

                this.CleanUp();
            }
        }

        //
        // IDisposable
        //
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public class ContextScope
        {
            public ContextScope()
            {
            }
        }
    }

    internal class NativeBuffer : context_node_base, IDisposable
    {
        private unsafe sbyte* _ptr;

        ~NativeBuffer()
        {
            Dispose(false);
        }

        private unsafe void FreeBuffer()
        {
            PInvokeTypes.Free((void*)_ptr);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // The native buffer is released both when disposing and when finalizing.
            FreeBuffer();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    internal class NativeStringMarshaler : context_node_base, IDisposable
    {
        IntPtr _ip;

        public unsafe NativeStringMarshaler(char** _to_object, String _from_object)        
        {
          // StringToHGlobalUni copies the string into unmanaged memory as null-terminated UTF-16.
          // The caller gets the raw pointer, and this object frees it in Clean.
          IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(_from_object);
          _ip = ip;
          *_to_object = (char*)_ip.ToPointer();
        }

        ~NativeStringMarshaler()
        {
            Clean();
        }

        //
        // IDisposable
        //        
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool fDisposing)
        {
            Clean();
        }

        void Clean()
        {
            // A null source string gives IntPtr.Zero, which leaves *_to_object null, and this
            // check then skips the free.
            if (_ip != IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(_ip);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}

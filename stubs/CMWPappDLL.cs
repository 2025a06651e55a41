// Stand-in for the native appDLL object CMWPappDLL, which can't be had here. It lives in
//  unmanaged memory and reports to the bridge through the internal callback it was handed,
//  calling that function pointer as native code would.

using System;
using System.Runtime.InteropServices;

//=====================================================================
// CMWPappDLL stand-in Definition
//=====================================================================
public unsafe struct CMWPappDLL
{
    private delegate* unmanaged< sbyte *, void > m_pfnCallback;

    // Method - Create the object in unmanaged memory, keeping the internal callback
    public static CMWPappDLL * Create( IntPtr pfnCallback )
    {
        CMWPappDLL * pThis = (CMWPappDLL *) Marshal.AllocHGlobal( sizeof( CMWPappDLL ) ).ToPointer();
        pThis->m_pfnCallback = (delegate* unmanaged< sbyte *, void >) pfnCallback;
        return pThis;
    }

    // Method - Read both paths now, as the caller frees them after this call
    public void Initialise( sbyte * pAppPath, sbyte * pDataPath )
    {
        string strAppPath = Marshal.PtrToStringAnsi( (IntPtr) pAppPath );
        string strDataPath = Marshal.PtrToStringAnsi( (IntPtr) pDataPath );
        Report( "Initialised with app path '" + strAppPath + "' and data path '" + strDataPath + "'" );
    }

    // Method - Stop this instance of the app
    public void Destroy()
    {
        Report( "Destroyed" );
    }

    // Method - Free the object's memory when bit 1 of flags is set; return its address
    public void * DeletingDestructor( uint flags )
    {
        fixed ( CMWPappDLL * pThis = &this )
        {
            if ( ( flags & 1u ) != 0 )
            {
                Marshal.FreeHGlobal( (IntPtr) pThis );
            }
            return pThis;
        }
    }

    // Method - Hand a message to the internal callback as an ANSI string
    private void Report( string strMessage )
    {
        IntPtr messagePtr = Marshal.StringToHGlobalAnsi( strMessage );
        try
        {
            m_pfnCallback( (sbyte *) messagePtr.ToPointer() );
        }
        finally
        {
            Marshal.FreeHGlobal( messagePtr );
        }
    }
}

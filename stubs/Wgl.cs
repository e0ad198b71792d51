using System;
using System.Runtime.InteropServices;

// Stand-in : remplace les appels Windows GetDC, ChoosePixelFormat, SetPixelFormat,
// wglCreateContext, wglMakeCurrent et SwapBuffers, qui n'existent pas sous Linux, par leurs
// équivalents GLX/Xlib. Sous mono, le Handle d'un contrôle est la fenêtre X.

// Fenêtre Windows (HWND), opaque : son adresse est l'identifiant de la fenêtre X.
public struct WindowHandle
{
}

// Contexte de périphérique (HDC) : connexion X, fenêtre X et visuel choisi pour GL.
public struct DeviceContext
{
    public IntPtr display;
    public IntPtr fenetre;
    public IntPtr visuel;
}

// Contexte de rendu (HGLRC) : le contexte GLX.
public struct GlRenderContext
{
    public IntPtr contexte;
}

// Description du format de pixel (PIXELFORMATDESCRIPTOR), réduite aux champs lus ici.
public struct PIXELFORMATDESCRIPTOR
{
    public ushort nSize;
    public ushort nVersion;
    public uint dwFlags;
    public byte iPixelType;
    public byte cColorBits;
    public byte cDepthBits;
}

internal static unsafe partial class Module1
{
    public const uint PFD_DOUBLEBUFFER = 0x1, PFD_DRAW_TO_WINDOW = 0x4, PFD_SUPPORT_OPENGL = 0x20;
    public const byte PFD_TYPE_RGBA = 0;

    private const int GLX_RGBA = 4, GLX_DOUBLEBUFFER = 5, GLX_DEPTH_SIZE = 12;

    [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr nom);
    [DllImport("libGL.so.1")] private static extern IntPtr glXChooseVisual(IntPtr display, int ecran, int* attributs);
    [DllImport("libGL.so.1")] private static extern IntPtr glXCreateContext(IntPtr display, IntPtr visuel, IntPtr partage, bool direct);
    [DllImport("libGL.so.1")] private static extern bool glXMakeCurrent(IntPtr display, IntPtr fenetre, IntPtr contexte);
    [DllImport("libGL.so.1")] private static extern void glXSwapBuffers(IntPtr display, IntPtr fenetre);

    private static IntPtr displayGL;

    // Connexion X propre à GL, ouverte une fois.
    private static IntPtr DisplayGL()
    {
        if (displayGL == IntPtr.Zero)
        {
            displayGL = XOpenDisplay(IntPtr.Zero);
        }
        return displayGL;
    }

    public static DeviceContext* GetDC(WindowHandle* fenetre)
    {
        IntPtr display = DisplayGL();
        if (display == IntPtr.Zero)
        {
            return null;
        }
        DeviceContext* dc = (DeviceContext*)malloc((uint)sizeof(DeviceContext));
        dc->display = display;
        dc->fenetre = (IntPtr)fenetre;
        return dc;
    }

    // Choisit le visuel GLX qui répond à la description ; 0 si aucun.
    public static int ChoosePixelFormat(DeviceContext* dc, PIXELFORMATDESCRIPTOR* description)
    {
        int* attributs = stackalloc int[6];
        int n = 0;
        attributs[n++] = GLX_RGBA;
        if ((description->dwFlags & PFD_DOUBLEBUFFER) != 0)
        {
            attributs[n++] = GLX_DOUBLEBUFFER;
        }
        attributs[n++] = GLX_DEPTH_SIZE;
        attributs[n++] = description->cDepthBits;
        attributs[n] = 0;
        dc->visuel = glXChooseVisual(dc->display, 0, attributs);
        return dc->visuel == IntPtr.Zero ? 0 : 1;
    }

    public static bool SetPixelFormat(DeviceContext* dc, int format, PIXELFORMATDESCRIPTOR* description)
    {
        return format != 0 && dc->visuel != IntPtr.Zero;
    }

    public static GlRenderContext* wglCreateContext(DeviceContext* dc)
    {
        IntPtr contexte = glXCreateContext(dc->display, dc->visuel, IntPtr.Zero, true);
        if (contexte == IntPtr.Zero)
        {
            return null;
        }
        GlRenderContext* rc = (GlRenderContext*)malloc((uint)sizeof(GlRenderContext));
        rc->contexte = contexte;
        return rc;
    }

    public static bool wglMakeCurrent(DeviceContext* dc, GlRenderContext* rc)
    {
        if (dc == null || rc == null)
        {
            return false;
        }
        return glXMakeCurrent(dc->display, dc->fenetre, rc->contexte);
    }

    public static bool SwapBuffers(DeviceContext* dc)
    {
        if (dc != null)
        {
            glXSwapBuffers(dc->display, dc->fenetre);
        }
        return dc != null;
    }
}

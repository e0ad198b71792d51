using System;
using System.Runtime.InteropServices;

// Stand-in : remplace l'appel Windows GetAsyncKeyState par l'état du clavier que donne
// XQueryKeymap (Xlib) ; une touche enfoncée rend 0x8000.
internal static unsafe partial class Module1
{
    [DllImport("libX11.so.6")] private static extern int XQueryKeymap(IntPtr display, byte* touches);
    [DllImport("libX11.so.6")] private static extern byte XKeysymToKeycode(IntPtr display, IntPtr keysym);

    // Code de touche virtuelle Windows vers keysym X : Entrée, Page préc./suiv., Début,
    // flèches, lettres.
    private static int Keysym(int touche)
    {
        switch (touche)
        {
            case 0x0D: return 0xff0d;
            case 0x21: return 0xff55;
            case 0x22: return 0xff56;
            case 0x24: return 0xff50;
            case 0x25: return 0xff51;
            case 0x26: return 0xff52;
            case 0x27: return 0xff53;
            case 0x28: return 0xff54;
        }
        return touche >= 'A' && touche <= 'Z' ? touche + 0x20 : touche;
    }

    public static short GetAsyncKeyState(int touche)
    {
        IntPtr display = DisplayGL();
        if (display == IntPtr.Zero)
        {
            return 0;
        }
        byte* touches = stackalloc byte[32];
        XQueryKeymap(display, touches);
        int code = XKeysymToKeycode(display, (IntPtr)Keysym(touche));
        return (short)((touches[code >> 3] & (1 << (code & 7))) != 0 ? 0x8000 : 0);
    }
}

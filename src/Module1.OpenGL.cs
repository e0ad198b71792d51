/*
 * Declares the fixed-function OpenGL and GLU entry points used by COpenGL, loaded by soname from
 * libGL.so.1 and libGLU.so.1. Each method name matches the C function, so no EntryPoint is needed.
 * GL enums and bitfields map to uint, GLint and GLsizei to int, and GLclampf and GLdouble to float
 * and double. Every call acts on the context current on the calling thread, so a view must be made
 * current first.
 */
using System.Runtime.InteropServices;

// Module natif : les fonctions OpenGL et GLU qu'appelle COpenGL (libGL et libGLU de Mesa).
internal static unsafe partial class Module1
{
    private const string GL = "libGL.so.1";
    private const string GLU = "libGLU.so.1";

    [DllImport(GL)] public static extern void glBegin(uint mode);
    [DllImport(GL)] public static extern void glEnd();
    [DllImport(GL)] public static extern void glBindTexture(uint cible, uint texture);
    /// <summary>
    /// OpenGL writes nombre texture names into the buffer, which must hold that many uints.
    /// </summary>
    [DllImport(GL)] public static extern void glGenTextures(int nombre, uint* textures);
    [DllImport(GL)] public static extern void glTexParameteri(uint cible, uint nom, int valeur);
    /// <summary>
    /// The pixels are read according to format and type, covering largeur × hauteur texels.
    /// </summary>
    [DllImport(GL)] public static extern void glTexImage2D(uint cible, int niveau, int formatInterne, int largeur, int hauteur, int bord, uint format, uint type, void* pixels);
    [DllImport(GL)] public static extern void glClear(uint masque);
    [DllImport(GL)] public static extern void glClearColor(float r, float v, float b, float a);
    [DllImport(GL)] public static extern void glClearDepth(double profondeur);
    [DllImport(GL)] public static extern void glDepthFunc(uint fonction);
    [DllImport(GL)] public static extern void glShadeModel(uint mode);
    [DllImport(GL)] public static extern void glColor3f(float r, float v, float b);
    [DllImport(GL)] public static extern void glColorMaterial(uint face, uint mode);
    [DllImport(GL)] public static extern void glEnable(uint capacite);
    [DllImport(GL)] public static extern void glDisable(uint capacite);
    [DllImport(GL)] public static extern void glFlush();
    /// <summary>
    /// For light positions and colours OpenGL reads four floats from valeurs, so the buffer must
    /// hold at least four.
    /// </summary>
    [DllImport(GL)] public static extern void glLightfv(uint lumiere, uint nom, float* valeurs);
    [DllImport(GL)] public static extern void glLoadIdentity();
    [DllImport(GL)] public static extern void glMatrixMode(uint mode);
    [DllImport(GL)] public static extern void glTranslated(double x, double y, double z);
    [DllImport(GL)] public static extern void glRotated(double angle, double x, double y, double z);
    [DllImport(GL)] public static extern void glTexCoord2f(float s, float t);
    [DllImport(GL)] public static extern void glVertex3f(float x, float y, float z);
    [DllImport(GL)] public static extern void glNormal3f(float x, float y, float z);
    [DllImport(GL)] public static extern void glLineWidth(float largeur);
    [DllImport(GL)] public static extern void glViewport(int x, int y, int largeur, int hauteur);
    /// <summary>
    /// The field-of-view angle is in degrees, and the near plane must be positive.
    /// </summary>
    [DllImport(GLU)] public static extern void gluPerspective(double angle, double rapport, double proche, double loin);
    [DllImport(GLU)] public static extern void gluLookAt(double oeilX, double oeilY, double oeilZ, double cibleX, double cibleY, double cibleZ, double hautX, double hautY, double hautZ);
}

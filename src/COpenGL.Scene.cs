using System;
using System.IO;
using System.Windows.Forms;
using static Module1;

// COpenGL : contexte GL, caméras, repère, cube, rose des directions et table jet.
internal unsafe partial class COpenGL
{
    private const uint GL_DEPTH_TEST = 0x0B71;
    private const uint GL_LEQUAL = 0x0203;
    private const uint GL_SMOOTH = 0x1D01;
    private const uint GL_AMBIENT = 0x1200;
    private const uint GL_DIFFUSE = 0x1201;
    private const uint GL_SPECULAR = 0x1202;
    private const uint GL_COLOR_MATERIAL = 0x0B57;
    private const uint GL_FRONT_AND_BACK = 0x0408;
    private const uint GL_AMBIENT_AND_DIFFUSE = 0x1602;
    private const uint GL_TEXTURE_MAG_FILTER = 0x2800;
    private const uint GL_TEXTURE_MIN_FILTER = 0x2801;
    private const int GL_LINEAR = 0x2601;
    private const uint GL_LINES = 0x0001;

    // Fichier de la table de couleurs jet, dans le dossier du volume : 256 lignes « r v b ».
    public const string FICHIER_JET = "jet.txt";

    // Table jet : 256 couleurs r, v, b entre 0 et 1.
    private float[] jet;

    // Le fond que peint la boîte à outils effacerait l'image GL : pas de fond, on redessine.
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);
        if (m_hglrc != null)
        {
            MakeCurrent();
        }
    }

    // Un Panel ne prend pas le focus : la vue doit le prendre quand la souris y entre pour
    // recevoir la molette et les touches.
    protected override void Select(bool directed, bool forward)
    {
        SetStyle(ControlStyles.Selectable, true);
        base.Select(directed, forward);
        Focus();
    }

    // Les flèches déplacent le cube : la vue les reçoit au lieu que la boîte à outils s'en serve
    // pour passer le focus à un autre contrôle.
    protected override bool IsInputKey(Keys keyData)
    {
        Keys touche = keyData & Keys.KeyCode;
        return touche == Keys.Left || touche == Keys.Right || touche == Keys.Up || touche == Keys.Down || base.IsInputKey(keyData);
    }

    // Format de pixel double tampon RGBA avec profondeur, puis contexte GL rendu courant.
    public void MySetPixelFormat(DeviceContext* hdc)
    {
        PIXELFORMATDESCRIPTOR pfd = new PIXELFORMATDESCRIPTOR();
        pfd.nSize = (ushort)sizeof(PIXELFORMATDESCRIPTOR);
        pfd.nVersion = 1;
        pfd.dwFlags = PFD_DRAW_TO_WINDOW | PFD_SUPPORT_OPENGL | PFD_DOUBLEBUFFER;
        pfd.iPixelType = PFD_TYPE_RGBA;
        pfd.cColorBits = 24;
        pfd.cDepthBits = 16;
        int format = ChoosePixelFormat(hdc, &pfd);
        if (SetPixelFormat(hdc, format, &pfd))
        {
            m_hglrc = wglCreateContext(hdc);
            wglMakeCurrent(hdc, m_hglrc);
        }
    }

    public void InitGL()
    {
        wglMakeCurrent(m_hDC, m_hglrc);
        glShadeModel(GL_SMOOTH);
        glClearColor(0.0f, 0.0f, 0.0f, 0.0f);
        glClearDepth(1.0);
        glEnable(GL_DEPTH_TEST);
        glDepthFunc(GL_LEQUAL);
        glLightfv(GL_LIGHT0, GL_AMBIENT, LightAmbient);
        glLightfv(GL_LIGHT0, GL_DIFFUSE, LightDiffuse);
        glLightfv(GL_LIGHT0, GL_SPECULAR, LightSpec);
        glEnable(GL_LIGHT0);
        glEnable(GL_LIGHTING);
        glColorMaterial(GL_FRONT_AND_BACK, GL_AMBIENT_AND_DIFFUSE);
        glEnable(GL_COLOR_MATERIAL);
        glGenTextures(1, texture);
        glBindTexture(GL_TEXTURE_2D, texture[0]);
        glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MIN_FILTER, GL_LINEAR);
        glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MAG_FILTER, GL_LINEAR);
    }

    // 0 : caméra trackball, 1 : caméra libre ; la caméra choisie est créée à sa première demande.
    public void setChoixCamera(int choix)
    {
        if (choix == 0 && camera == null)
        {
            camera = CTrackBallCamera.Creer();
        }
        if (choix == 1 && cameraFree == null)
        {
            cameraFree = CFreeFlyCamera.Creer();
        }
        choixCamera = choix;
        MakeCurrent();
    }

    private void Segment(float r, float v, float b, float x0, float y0, float z0, float x1, float y1, float z1)
    {
        glColor3f(r, v, b);
        glVertex3f(x0, y0, z0);
        glVertex3f(x1, y1, z1);
    }

    // Les trois axes : x rouge, y vert, z bleu.
    public void DrawRepere()
    {
        glDisable(GL_LIGHTING);
        glBegin(GL_LINES);
        Segment(1, 0, 0, 0, 0, 0, 1.5f, 0, 0);
        Segment(0, 1, 0, 0, 0, 0, 0, 1.5f, 0);
        Segment(0, 0, 1, 0, 0, 0, 0, 0, 1.5f);
        glEnd();
        glEnable(GL_LIGHTING);
    }

    // Les arêtes du cube : coin (tCubeX, tCubeY, tCubeZ), côté longVal, y vers le bas.
    public void DrawCube()
    {
        float x0 = (float)tCubeX, y0 = (float)tCubeY, z0 = (float)tCubeZ;
        float x1 = (float)(tCubeX + longVal), y1 = (float)(tCubeY - longVal), z1 = (float)(tCubeZ + longVal);
        glDisable(GL_LIGHTING);
        glBegin(GL_LINES);
        for (int i = 0; i < 4; i++)
        {
            float a = (i & 1) == 0 ? x0 : x1, b = (i & 2) == 0 ? y0 : y1;
            Segment(1, 1, 0, a, b, z0, a, b, z1);
            float c = (i & 1) == 0 ? y0 : y1, d = (i & 2) == 0 ? z0 : z1;
            Segment(1, 1, 0, x0, c, d, x1, c, d);
            float f = (i & 1) == 0 ? x0 : x1, g = (i & 2) == 0 ? z0 : z1;
            Segment(1, 1, 0, f, y0, g, f, y1, g);
        }
        glEnd();
        glEnable(GL_LIGHTING);
    }

    // Les 13 directions de la rose (theta dans la coupe, phi vers z ; y retourné comme les
    // coupes) : longueur et couleur jet selon leur valeur (0..255).
    public void DrawRose()
    {
        Val2* direction = image3D.direction;
        if (roseColor == null || direction == null || jet == null)
        {
            return;
        }
        glDisable(GL_LIGHTING);
        glLineWidth(3.0f);
        glBegin(GL_LINES);
        for (int i = 0; i < 13; i++)
        {
            int valeur = Math.Max(0, Math.Min(255, roseColor[i]));
            double theta = direction[i].theta * Math.PI / 180, phi = direction[i].phi * Math.PI / 180;
            float l = 0.2f + 0.8f * valeur / 255;
            Segment(jet[3 * valeur], jet[3 * valeur + 1], jet[3 * valeur + 2], 0, 0, 0,
                (float)(l * Math.Cos(phi) * Math.Cos(theta)), (float)(-l * Math.Cos(phi) * Math.Sin(theta)), (float)(l * Math.Sin(phi)));
        }
        glEnd();
        glLineWidth(1.0f);
        glEnable(GL_LIGHTING);
    }

    public void LireJet()
    {
        string[] lignes = File.ReadAllLines(Path.Combine(chemin, FICHIER_JET));
        jet = new float[3 * 256];
        for (int i = 0; i < 256; i++)
        {
            string[] mots = lignes[i].Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            for (int c = 0; c < 3; c++)
            {
                jet[3 * i + c] = int.Parse(mots[c]) / 255f;
            }
        }
        JetBool = true;
    }

    // Paramètres de Haralick du fichier de configuration du volume.
    public void LireConfig()
    {
        image3D.LireConfig();
        ParamDistanceHara = image3D.ParamDistanceHara;
        ParamQuantificationHara = image3D.ParamQuantificationHara;
    }
}

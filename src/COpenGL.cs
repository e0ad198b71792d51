/*
 * Hosts an OpenGL view of a 3D image volume inside a WinForms panel. The constructor records the
 * volume's dimensions, gets a device context, runs the GL setup and wires the mouse and keyboard
 * events. Each input handler forwards to the trackball camera when choixCamera is 0 or the
 * free-fly camera when it is 1, then usually calls Draw. Draw clears the frame, applies that
 * camera, draws the enabled overlays and up to three textured slice planes, then swaps buffers. A
 * selection cube moved with the keyboard picks the subvolume on which CalculeCaracteristique runs
 * feature computations of the image object.
 */
using System.Runtime.InteropServices;
using System;
using System.Windows.Forms;
using System.Drawing;
using static Module1;

internal unsafe partial class COpenGL : System.Windows.Forms.Panel
{
    /// <summary>
    /// These values match the constants of the standard OpenGL header; the GL entry points here
    /// take them as raw uint values.
    /// </summary>
    private const uint GL_COLOR_BUFFER_BIT = 0x00004000;
    private const uint GL_DEPTH_BUFFER_BIT = 0x00000100;
    private const uint GL_LIGHT0 = 0x4000;
    private const uint GL_POSITION = 0x1203;
    private const uint GL_LIGHTING = 0x0B50;
    private const uint GL_TEXTURE_2D = 0x0DE1;
    private const uint GL_RGB = 0x1907;
    private const uint GL_UNSIGNED_BYTE = 0x1401;
    private const uint GL_QUADS = 0x0007;
    private const uint GL_PROJECTION = 0x1701;
    private const uint GL_MODELVIEW = 0x1700;

    private CImage3D* volumeImage;
    private int largeur;
    private int profondeur;
    private int hauteur;
    private GlRenderContext* m_hglrc;
    private DeviceContext* m_hDC;
    private int miniDim;
    /// <summary>
    /// Points to a one-element buffer holding the texture name that Draw binds for every slice; it
    /// starts at 0, the default texture object.
    /// </summary>
    private uint* texture;
    /// <summary>
    /// RGB slice images of 256 by 256 pixels, read again on every Draw; the pointers are stored as
    /// given, so the caller's buffers must stay alive.
    /// </summary>
    private byte* textureX;
    private byte* textureY;
    private byte* textureZ;
    public bool repere;
    public bool rose;
    public bool cube;
    /// <summary>
    /// Slice indices for the X, Y and Z planes; a negative value hides that plane, and all three
    /// start at -1.
    /// </summary>
    private int indX;
    private int indY;
    private int indZ;
    private CTrackBallCamera* camera;
    private CFreeFlyCamera* cameraFree;
    private int choixCamera;
    private DImagerie.CImageTroisD image3D;
    /// <summary>
    /// Cube position in scene coordinates, where the volume spans -1 to 1 on each axis; the cube
    /// extends from tCubeX toward +X, from tCubeY toward -Y and from tCubeZ toward +Z.
    /// </summary>
    private double tCubeX;
    private double tCubeY;
    private double tCubeZ;
    private double cCubeX;
    private double cCubeY;
    private double cCubeZ;
    /// <summary>
    /// Cube edge in 1/256 units; longVal is the same edge in scene units, 2 * sizeCube / 256, so 64
    /// gives 0.5.
    /// </summary>
    private int sizeCube;
    private double longVal;
    public bool bmaillage;
    public CMaillageTriangleChRegion* maillage;
    private float* LightAmbient;
    private float* LightDiffuse;
    private float* LightPosition;
    private float* LightSpec;
    public bool JetBool;
    private string chemin;
    /// <summary>
    /// Thirteen ints copied in by getColorRose, allocated on first use.
    /// </summary>
    public int* roseColor;
    public int ParamDistanceHara;
    public int ParamQuantificationHara;

    public COpenGL(System.Windows.Forms.Form parentForm, int iWidth, int iHeight, int posX, int posY, DImagerie.CImageTroisD im3D, string chemin)
    {	
        this.chemin = chemin;
        JetBool = false;
        this.image3D = im3D;
        this.largeur = im3D.largeur;
        this.hauteur = im3D.hauteur;
        this.profondeur = im3D.profondeur;
        // miniDim ends up as the smallest of the three dimensions, for example 64 for a 256 x 128
        // x 64 volume.
        int tmpMin;
        if (hauteur < profondeur)
        {
            tmpMin = hauteur;
        }
        else
        {
            tmpMin = profondeur;
        }
        if (largeur < tmpMin)
        {
            this.miniDim = largeur;				
        }
        else
        {
            this.miniDim = tmpMin;
        }
        this.roseColor = null;
        this.tCubeX = 0.0;
        this.tCubeY = 0.0;
        this.tCubeZ = 0.0;
        this.cCubeX = 0.0;
        this.cCubeY = 0.0;
        this.cCubeZ = 0.0;
        this.sizeCube = 64;
        this.longVal = 0.5;
        this.Width = iWidth;
        this.Height = iHeight;
        this.Cursor = Cursors.Cross;
        Point pt = new Point(posX, posY);
        this.Location = pt;
        this.MouseEnter += new System.EventHandler(COpenGL_MouseEnter);            
        this.KeyDown += new System.Windows.Forms.KeyEventHandler(COpenGL_OnKeyboard);            
        this.MouseWheel += new System.Windows.Forms.MouseEventHandler(COpenGL_MouseWheel);
        this.MouseLeave += new System.EventHandler(COpenGL_MouseLeave);
        this.MouseDown += new System.Windows.Forms.MouseEventHandler(COpenGL_MouseDown);
        this.MouseUp += new System.Windows.Forms.MouseEventHandler(COpenGL_MouseUp);
        this.MouseMove += new System.Windows.Forms.MouseEventHandler(COpenGL_MouseMove);
        this.Parent = parentForm;

        // WS_CHILD | WS_VISIBLE | WS_CLIPSIBLINGS | WS_CLIPCHILDREN
        this.CreateParams.Style = 0x56000000;            
        // Reading Handle creates the window handle if it does not exist yet, so the device context
        // belongs to this panel.
        m_hDC = GetDC((WindowHandle*)this.Handle.ToPointer());
        uint* tabi = (uint*)Module1.@new(4u); 
        if (tabi != null)
        {
            *(tabi) = 0;            
            texture = tabi;
        }
        else
        {
            texture = null;
        }
        textureZ = null;
        textureY = null;
        textureX = null;
        indZ = -1;
        indY = -1;
        indX = -1;
        // Four-float RGBA light parameters; the position's w of 1 makes it a positional light at
        // the origin.
        LightAmbient = (float*)AllocateBuffer(16u);
        *(LightAmbient) = 1.0f;
        *(LightAmbient + 1) = 1.0f;
        *(LightAmbient + 2) = 1.0f;
        *(LightAmbient + 3) = 1.0f;

        LightDiffuse = (float*)AllocateBuffer(16u);
        *(LightDiffuse) = 1.0f;
        *(LightDiffuse + 1) = 1.0f;
        *(LightDiffuse + 2) = 1.0f;
        *(LightDiffuse + 3) = 1.0f;

        LightSpec = (float*)AllocateBuffer(16u);
        *(LightSpec) = 1.0f;
        *(LightSpec + 1) = 1.0f;
        *(LightSpec + 2) = 1.0f;
        *(LightSpec + 3) = 1.0f;

        LightPosition = (float*)AllocateBuffer(16u);
        *(LightPosition) = 0.0f;
        *(LightPosition + 1) = 0.0f;
        *(LightPosition + 2) = 0.0f;
        *(LightPosition + 3) = 1.0f;

        // GL setup runs only when a device context was obtained.
        if (m_hDC != null)
        {
            this.MySetPixelFormat(m_hDC);
            this.ReSizeGLScene(iWidth, iHeight);
            this.InitGL();
        }
        this.camera = null;
        this.cameraFree = null;
        this.repere = false;
        this.cube = false;
        this.bmaillage = false;
        this.maillage = null;
        this.setChoixCamera(0);
    }

    public void COpenGL_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // choixCamera 0 routes to camera, 1 to cameraFree; any other value makes the handler do
        // nothing.
        if (choixCamera != 0)
        {
            if (choixCamera == 1)
            {
                cameraFree->setCameraDown(true, e);
            }
        }
        else
        {
            this.camera->setCameraDown(true, e);
        }
    }

    public void COpenGL_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        // Replaces the cross cursor set by the constructor once the mouse moves, and the view is
        // redrawn after every move.
        Cursor = Cursors.Arrow;
        if (choixCamera != 0)
        {
            if (choixCamera == 1)
            {
                cameraFree->cameraMouseMove(e);
            }
        }
        else
        {
            this.camera->cameraMouseMove(e);
        }
        Draw();
    }        

    public void COpenGL_MouseEnter(object sender, System.EventArgs e)
    {
        // Makes this panel's context current so the GL calls in later handlers target it; Select
        // gives the panel focus so KeyDown events reach it.
        wglMakeCurrent(m_hDC, m_hglrc);
        if (choixCamera == 1)
        {
            cameraFree->setCameraMotion(true);
        }            
        this.Select(true, true);
    }        

    public void COpenGL_MouseLeave(object sender, System.EventArgs e)
    {
        if (choixCamera == 1)
        {
            cameraFree->setCameraMotion(false);
        }            
    }

    public void COpenGL_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        if (choixCamera != 0)
        {
            if (choixCamera == 1)
            {
                cameraFree->setCameraDown(false, e);
            }
        }
        else
        {
            this.camera->setCameraDown(false, e);
        }
    }

    public void COpenGL_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
    {
        if (choixCamera != 0)
        {
            if (choixCamera == 1)
            {
                cameraFree->MouseWheel(e);
            }
        }
        else
        {
            this.camera->MouseWheel(e);
        }    
        Draw();
    }

    public void COpenGL_OnKeyboard(object sender, System.Windows.Forms.KeyEventArgs e) 
    {
        wglMakeCurrent(m_hDC, m_hglrc);

        if (cube)
        {
            // GetAsyncKeyState reads the live key state rather than e.KeyCode, so arrow keys held
            // together all move the cube in a single KeyDown. Enter computes features before this
            // event's movement is applied.
            if (GetAsyncKeyState(Keys.Enter) != 0x0)
            {
                CalculeCaracteristique();
            }
            if (e.KeyCode == Keys.PageUp)
            {// Page Up for the cube						
                // Bounds are checked before the 1/256 step, so the cube can pass the edge by one
                // step: with tCubeZ + longVal at 0.999, tCubeZ grows and the far face reaches
                // about 1.003.
                if ((tCubeZ + longVal) < 1)
                    tCubeZ += (1.0 / 256);
            }
            if (e.KeyCode == Keys.PageDown)
            {// Page Down for the cube	
                if (tCubeZ > -1)
                    tCubeZ -= (1.0 / 256);
            }
            if (GetAsyncKeyState(Keys.Up) != 0x0)
            {// Key Up for the cube							
                if (tCubeY < 1)
                    tCubeY += (1.0 / 256);
            }
            if (GetAsyncKeyState(Keys.Down) != 0x0)
            {// Key Down for the cube															
                if ((tCubeY - longVal) > -1)
                    tCubeY -= (1.0 / 256);
            }
            if (GetAsyncKeyState(Keys.Right) != 0x0)
            {// Key Right for the cube															
                if ((tCubeX + longVal) < 1)
                    tCubeX += (1.0 / 256);
            }
            if (GetAsyncKeyState(Keys.Left) != 0x0)
            {// Key Left for the cube
                if (tCubeX > -1)
                    tCubeX -= (1.0 / 256);
            }
        }
        
        if (choixCamera != 0)
        {
            if (choixCamera == 1)
            {
                cameraFree->cameraOnKeyboard();
            }
        }
        else
        {
            this.camera->cameraOnKeyboard();
        }
        Draw();
    }

    public void Draw()
    {
        float z;
        float y;
        float x;

        // Draw calls glLoadIdentity on whichever matrix is current; ReSizeGLScene leaves the
        // modelview matrix selected.
        glClear(GL_COLOR_BUFFER_BIT | GL_DEPTH_BUFFER_BIT);
        glLoadIdentity();

        if (choixCamera != 0)
        {
            if (choixCamera == 1)
            {
                cameraFree->applyProjection();
                // glLightfv transforms the position by the modelview matrix current at the call,
                // so the free-fly camera sets it after applyProjection and the trackball camera
                // before it, with different results.
                glLightfv(GL_LIGHT0, GL_POSITION, cameraFree->LightPosition);
            }
        }
        else
        {
            glLightfv(GL_LIGHT0, GL_POSITION, camera->LightPosition);
            camera->applyProjection();
        }
        if (maillage != null)
        {
            if (bmaillage)
            {
                maillage->afficheMaillage();
            }
        }
        if (cube)
        {
            DrawCube();
        }
        if (rose)
        {
            DrawRose();
        }
        if (repere)
        {
            DrawRepere();
        }
        
        // Lighting is disabled and the colour set to white so slice textures show their own
        // colours, not shaded ones.
        glDisable(GL_LIGHTING);
        glEnable(GL_TEXTURE_2D);
        glColor3f(1.0f, 1.0f, 1.0f);
        glBindTexture(GL_TEXTURE_2D, texture[0]);
        if (indX >= 0)
        {
            // Slice index maps onto -1..1 in scene units: indX 128 gives x = 128 * 2 / 256 - 1 =
            // 0, the middle of the volume, and indX 0 gives -1.
            x = (float)(indX * 2 * (1.0 / 256));
            // Each plane re-uploads its image into the same texture object just before drawing its
            // quad, so each buffer must hold 256 * 256 * 3 bytes.
            glTexImage2D(GL_TEXTURE_2D, 0, 4, 256, 256, 0,
                         GL_RGB, GL_UNSIGNED_BYTE, textureX);
            glBegin(GL_QUADS);
                glTexCoord2f(0.0f, 1.0f); glVertex3f(x - 1, -1.0f, -1.0f);
                glTexCoord2f(1.0f, 1.0f); glVertex3f(x - 1, -1.0f, 1.0f);
                glTexCoord2f(1.0f, 0.0f); glVertex3f(x - 1, 1.0f, 1.0f);
                glTexCoord2f(0.0f, 0.0f); glVertex3f(x - 1, 1.0f, -1.0f);
            glEnd();
        }
        if (indY >= 0)
        {
            y = (float)(indY * 2 * (1.0 / 256));
            glTexImage2D(GL_TEXTURE_2D, 0, 4, 256, 256, 0,
                         GL_RGB, GL_UNSIGNED_BYTE, textureY);	
            glBegin(GL_QUADS);		
                glTexCoord2f(0.0f, 0.0f); glVertex3f(-1.0f, y - 1, -1.0f);
                glTexCoord2f(1.0f, 0.0f); glVertex3f(1.0f, y - 1, -1.0f);
                glTexCoord2f(1.0f, 1.0f); glVertex3f(1.0f, y - 1, 1.0f);
                glTexCoord2f(0.0f, 1.0f); glVertex3f(-1.0f, y - 1, 1.0f);
            glEnd();
        }
        if (indZ >= 0)
        {
            z = (float)(indZ * 2 * (1.0 / 256));
            glTexImage2D(GL_TEXTURE_2D, 0, 4, 256, 256, 0,
                         GL_RGB, GL_UNSIGNED_BYTE, textureZ);
            glBegin(GL_QUADS);		
                glTexCoord2f(0.0f, 1.0f); glVertex3f(-1.0f, -1.0f, z - 1);
                glTexCoord2f(1.0f, 1.0f); glVertex3f(1.0f, -1.0f, z - 1);
                glTexCoord2f(1.0f, 0.0f); glVertex3f(1.0f, 1.0f, z - 1);
                glTexCoord2f(0.0f, 0.0f); glVertex3f(-1.0f, 1.0f, z - 1);
            glEnd();
        }
        glDisable(GL_TEXTURE_2D);
        // Lighting is restored for the mesh and overlays of the next frame.
        glEnable(GL_LIGHTING);
        glFlush();
        SwapOpenGLBuffers();
    }

    public void SwapOpenGLBuffers()
    {
        SwapBuffers(m_hDC);
    }

    public void ReSizeGLScene(int width, int height)
    {
        // A zero height is clamped to 1 to avoid dividing by zero in the aspect ratio.
        if (height == 0) {
            height = 1;
        }
        glViewport(0, 0, width, height);
        glMatrixMode(GL_PROJECTION);
        glLoadIdentity();
        gluPerspective(45.0, (double)(float)width / (float)height, 0.1f, 5000.0);
        // Ends with the modelview matrix selected and reset, which Draw relies on.
        glMatrixMode(GL_MODELVIEW);
        glLoadIdentity();
    }

    public void setTextureX(byte* TextureImage, int ind)
    {
        // Each setter makes this panel's context current first, because Draw issues its GL calls
        // to whatever context is current.
        wglMakeCurrent(m_hDC, m_hglrc);

        textureX = TextureImage;
        indX = ind;

        Draw();
    }

    public void setTextureY(byte* TextureImage, int ind)
    {
        wglMakeCurrent(m_hDC, m_hglrc);

        textureY = TextureImage;
        indY = ind;

        Draw();
    }

    public void setTextureZ(byte* TextureImage, int ind)
    {
        wglMakeCurrent(m_hDC, m_hglrc);

        textureZ = TextureImage;
        indZ = ind;

        Draw();
    }

    public void setRepere([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
bool afficherOK)
    {
        wglMakeCurrent(m_hDC, m_hglrc);

        this.repere = afficherOK;
        Draw();
    }

    public void setRose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
bool value)
    {
            // Unlike setRepere, these setters do not redraw; the change shows at the next Draw.
            this.rose = value;	
    }
    
    public void setCube([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
bool value)
    {
            this.cube = value;
    }

    public void getColorRose(int* tab)
    {                                            
        if (roseColor == null)
        {
            // 52 bytes hold the 13 ints copied below; the buffer is reused on later calls, and tab
            // must have at least 13 entries.
            this.roseColor = (int*)malloc(52u);
        }
        for (int i = 0; i < 13; i += 1)
        {
            this.roseColor[i] = tab[i];
        }
        // While JetBool stays false, every call runs LireJet.
        if (JetBool == false)
        {
            LireJet();
        }
        Draw();
    }

    public void CalculeCaracteristique()
    {
        int sc = sizeCube;
        int cz;
        int cy;
        int cx;
        int aX;
        int aY;
        int aZ;
        int aXPair;
        int aYPair;
        int aZPair;

        // Cubes of size 2 or less are ignored.
        if (sc > 2)
        {
            // cx, cy and cz are the voxel coordinates of the cube's corner; Y is flipped so scene
            // top maps to row 0. With largeur 256 and tCubeX 0, cx = 1 * 128 = 128; largeur / 2 is
            // integer division.
            cx = (int)((tCubeX + 1) * (this.largeur / 2));
            cy = (int)((1 - tCubeY) * (this.hauteur / 2));				
            cz = (int)((tCubeZ + 1) * (this.profondeur / 2));
            // Extents scale the 1/256 cube size by each dimension: hauteur 128 with sc 64 gives aY
            // = 32.
            aY = hauteur * sc / 256;
            aZ = profondeur * sc / 256;
            aX = largeur * sc / 256;
            
            LireConfig();					
            image3D.CalculeFeatureCC(cx, cy, cz, aX, aY, aZ);
            image3D.calculeFeatureWavelet(cx, cy, cz, aX, aY, aZ);
            
            image3D.ComputeContraste(cx, cy, cz, image3D.image, aX, image3D.largeur, image3D.hauteur);
            // runRose2 gets even extents: an odd extent such as 65 is rounded down to 64.
            if (aX % 2 == 1)
            {
                aXPair = aX - 1;
            }
            else
            {
                aXPair = aX;
            }
            
            if (aY % 2 == 1)
            {
                aYPair = aY - 1;
            }
            else
            {
                aYPair = aY;
            }
            
            if (aZ % 2 == 1)
            {
                aZPair = aZ - 1;
            }
            else
            {
                aZPair = aZ;
            }
            image3D.runRose2(cx, cy, cz, aXPair, aYPair, aZPair);
        }
    }

    public void CalculeCaracteristiqueHaralick()
    {
    }

    public void MakeCurrent()
    {
        wglMakeCurrent(m_hDC, m_hglrc);

        Draw();
    }

    public void setSizeCube(int value)
    {
        double LongTemp;
        
        // Converts the requested size to scene units and accepts it only if the cube still fits
        // inside -1..1 at its current position; otherwise the call is ignored. For example, 64
        // gives 0.5 and fits from tCube 0, while 256 gives 2.0 and is rejected.
        LongTemp = value * (1.0 / 256) * 2;
        if (((this.tCubeZ + LongTemp) < 1) && (this.tCubeZ > -1) && ((this.tCubeX + LongTemp) < 1) &&
            (this.tCubeX > -1) && (this.tCubeY < 1) && ((this.tCubeY - LongTemp) > -1))
        {
            this.sizeCube = value;
            this.longVal = LongTemp;
        }
    }

    public void ReleaseResources()
    {
        // The finalizer is suppressed before Dispose(true) runs the disposal.
        System.GC.SuppressFinalize(this);
        Dispose(true);
    }
}

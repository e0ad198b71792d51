using System;
using System.Windows.Forms;
using DImagerie;
using Xunit;

public unsafe class CubeTests
{
    // Deux objets clairs (2³ et 3³ voxels) sous le cube de départ (coin 32, côté 16 sur 64³).
    static byte DeuxObjets(int x, int y, int z)
    {
        bool a = x >= 34 && x < 36 && y >= 34 && y < 36 && z >= 34 && z < 36;
        bool b = x >= 40 && x < 43 && y >= 40 && y < 43 && z >= 40 && z < 43;
        return (byte)(a || b ? 200 : 40 + (x + y + z) % 7);
    }

    [Fact]
    public void EntreeRemplitLaFenetreDuCubeEtDecocherLaFerme()
    {
        string dossier = Volumes.Dossier();
        CImageTroisD volume = Volumes.Ouvrir(64, 64, 64, DeuxObjets, dossier);
        volume.Binarisation(128);
        using (Form1 fenetre = new Form1())
        {
            fenetre.Show();
            Volumes.Fixer(fenetre, "images3D", volume);
            Volumes.Fixer(fenetre, "chemin", dossier + System.IO.Path.DirectorySeparatorChar);
            COpenGL vue = new COpenGL(fenetre, 400, 400, 10, 10, volume, dossier + System.IO.Path.DirectorySeparatorChar);
            Volumes.Fixer(fenetre, "fenetreOpenGL", vue);
            Volumes.Appeler(fenetre, "menuItemCube_Click", null, EventArgs.Empty);
            CameraTests.Tenir("Return", () => vue.COpenGL_OnKeyboard(vue, new KeyEventArgs(Keys.Return)));
            Volumes.Appeler(fenetre, "timer1_Tick", null, EventArgs.Empty);
            FormOpengl fogl = (FormOpengl)typeof(Form1).GetField("fogl", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fenetre);
            Label etiquette = (Label)typeof(FormOpengl).GetField("valeurs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fogl);
            string valeurs = etiquette.Text;
            Assert.Contains("Quantité : 2\n", valeurs);
            Assert.Contains("Volume moyen : 17.5\n", valeurs);
            Assert.Equal(Math.PI / 6, volume.caracterisation->valeurs[Cvecto.QUANTITE + 1], 4);
            Assert.True(volume.caracterisation->valeurs[Cvecto.CONTRASTE] > 0);
            Assert.Equal(7 * 2 + 1, volume.nbEnergiesWavelet);
            Assert.NotEqual(0, volume.caracterisation->valeurs[Cvecto.ROSE]);
            // Une flèche reste à la vue au lieu de passer le focus ; tenue, elle pousse le cube de
            // 10 voxels vers la gauche (80 pas de 1/8), et Entrée n'y trouve plus qu'un objet.
            Message fleche = Message.Create(vue.Handle, 0x0100, (IntPtr)Keys.Left, IntPtr.Zero);
            Assert.False(vue.PreProcessMessage(ref fleche));
            CameraTests.Tenir("Left", () => { for (int i = 0; i < 80; i++) vue.COpenGL_OnKeyboard(vue, new KeyEventArgs(Keys.Left)); });
            CameraTests.Tenir("Return", () => vue.COpenGL_OnKeyboard(vue, new KeyEventArgs(Keys.Return)));
            Volumes.Appeler(fenetre, "timer1_Tick", null, EventArgs.Empty);
            Assert.Contains("Quantité : 1\n", etiquette.Text);
            ((CheckBox)typeof(Form1).GetField("checkBoxCube", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fenetre)).Checked = false;
            Assert.True(fogl.IsDisposed);
        }
    }

    [Fact]
    public void LesOndelettesNeVoientQueLesVariations()
    {
        // Haar sur 2 niveaux : 7 sous-bandes de détail par niveau, puis l'approximation, dont
        // les coefficients valent 100 · 2^(3·2/2) sur un bloc uniforme de 100.
        CImageTroisD uniforme = Volumes.Ouvrir(16, 16, 16, (x, y, z) => 100);
        uniforme.calculeFeatureWavelet(0, 0, 0, 16, 16, 16);
        float[] attendu = new float[15];
        attendu[14] = 800 * 800;
        Assert.Equal(attendu, Energies(uniforme), new Proche());
        // Des plans alternés 200 / 0 en z : seul le détail z du premier niveau, (200 / √2) · 2.
        CImageTroisD plans = Volumes.Ouvrir(16, 16, 16, (x, y, z) => (byte)(z % 2 == 0 ? 200 : 0));
        plans.calculeFeatureWavelet(0, 0, 0, 16, 16, 16);
        attendu[3] = 80000;
        Assert.Equal(attendu, Energies(plans), new Proche());
    }

    static float[] Energies(CImageTroisD volume)
    {
        float[] e = new float[volume.nbEnergiesWavelet];
        for (int i = 0; i < e.Length; i++) e[i] = volume.energiesWavelet[i];
        return e;
    }

    class Proche : System.Collections.Generic.IEqualityComparer<float>
    {
        public bool Equals(float a, float b) { return Math.Abs(a - b) <= 1e-3 * Math.Max(1, Math.Abs(a)); }
        public int GetHashCode(float a) { return 0; }
    }

    [Fact]
    public void LaRosePointeLeLongDeLaTexture()
    {
        // Plans perpendiculaires à z : la direction dominante est dans le plan (élévation 0).
        CImageTroisD plans = Volumes.Ouvrir(34, 34, 34, (x, y, z) => (byte)(z % 4 < 2 ? 200 : 0));
        plans.runRose2(0, 0, 0, 32, 32, 32);
        Assert.Equal(0, plans.DirMaxRose);
        // Tubes le long de z : elle se dresse vers z (à la résolution de l'échantillonnage).
        CImageTroisD tubes = Volumes.Ouvrir(34, 34, 34, (x, y, z) => (byte)(x % 4 < 2 && y % 4 < 2 ? 200 : 0));
        tubes.runRose2(0, 0, 0, 32, 32, 32);
        Assert.InRange(tubes.DirMaxRose, 80, 90);
        Assert.Equal(tubes.DirMaxRose, tubes.caracterisation->valeurs[Cvecto.ROSE + 1]);
        Assert.Equal(255, tubes.valMaxRose);
        // Un motif pair de 8³ tout noir, suivi de 255 : les rayons restent dans le motif, la rose
        // est uniforme.
        byte* motif = (byte*)Module1.malloc(8 * 8 * 8 + 8 * 8);
        for (int i = 8 * 8 * 8; i < 8 * 8 * 8 + 8 * 8; i++) motif[i] = 255;
        tubes.ComputeRose(motif, 8, 8, 8);
        for (int i = 0; i < 180 * 360; i++) Assert.Equal(1, tubes.rose[i]);
    }
}

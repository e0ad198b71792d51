/*
 * Tests the volume readers on files written into a fresh temporary folder per test: a text list of
 * PNG slices, .ham and raw voxels, a synthetic Atys file, opening one volume over another through
 * the main window, and releasing native memory. Valeur gives each voxel a known byte, and
 * VerifierVolume checks the sizes, an inner voxel and the last one, so a wrong axis order or a
 * short read fails. Repondre must be armed before each menu call so that the modal file dialog
 * gets answered.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DImagerie;
using Xunit;

public unsafe class LecteursTests
{
    /// <summary>
    /// The byte cast wraps above 255: (3, 2, 1) gives 73, and (15, 15, 15) gives 915, which is
    /// stored as 147.
    /// </summary>
    static byte Valeur(int x, int y, int z) { return (byte)(x + 10 * y + 50 * z); }

    static void VerifierVolume(CImageTroisD volume, int l, int h, int p)
    {
        Assert.Equal(new[] { l, h, p }, new[] { volume.largeur, volume.hauteur, volume.profondeur });
        Assert.Equal(Valeur(3, 2, 1), volume.getVoxelImage(3, 2, 1));
        // (p·h − 1)·l + l − 1 equals l·h·p − 1, the last element with x fastest, then y, then z;
        // for 4 × 3 × 2 it is 23.
        Assert.Equal(Valeur(l - 1, h - 1, p - 1), volume.imageOriginal[(p * h - 1) * l + l - 1]);
    }

    [Fact]
    public void Le3dLitUneImageParCoupe()
    {
        string dossier = Volumes.Dossier();
        // The list names the two slice images written just below; each is 4 × 3 pixels, so the
        // read volume must be 4 × 3 × 2.
        File.WriteAllText(Path.Combine(dossier, "v.3d"), "2\n0\ncoupe0.png\ncoupe1.png\n");
        for (int z = 0; z < 2; z++)
        {
            using (Bitmap coupe = new Bitmap(4, 3))
            {
                for (int y = 0; y < 3; y++)
                    for (int x = 0; x < 4; x++)
                        coupe.SetPixel(x, y, Color.FromArgb(Valeur(x, y, z), Valeur(x, y, z), Valeur(x, y, z)));
                coupe.Save(Path.Combine(dossier, "coupe" + z + ".png"), ImageFormat.Png);
            }
        }
        CImageTroisD volume = new CImageTroisD();
        volume.LireFichierStandard(Volumes.Nom(Path.Combine(dossier, "v.3d")), new ProgressBar());
        VerifierVolume(volume, 4, 3, 2);
        Assert.Equal(Path.Combine(dossier, "v.3d"), volume.getOriginPath());
    }

    [Fact]
    public void LeHamEtLeRawDonnentLesMemesVoxels()
    {
        CImageTroisD ham = Volumes.Ouvrir(5, 4, 3, Valeur);
        VerifierVolume(ham, 5, 4, 3);
        string raw = Path.Combine(Volumes.Dossier(), "v.raw");
        byte[] octets = new byte[60];
        // i % 5 is x, i / 5 % 4 is y and i / 20 is z, the same x-fastest order the .ham writer
        // uses; for example, i = 27 is (2, 1, 1).
        for (int i = 0; i < 60; i++) octets[i] = Valeur(i % 5, i / 5 % 4, i / 20);
        File.WriteAllBytes(raw, octets);
        CImageTroisD volume = new CImageTroisD();
        // The sizes go in as 4, 5, 3, and the check below still expects width 5, height 4, depth
        // 3.
        volume.LireFichierRaw(Volumes.Nom(raw), 4, 5, 3, new ProgressBar());
        VerifierVolume(volume, 5, 4, 3);
    }

    // 8 lignes de 18 échantillons RF par coupe, 2 coupes : amplitude 1000 à droite de la ligne 4,
    // 0 ailleurs.
    static string EcrireAtys(string fichier)
    {
        using (BinaryWriter ecrivain = new BinaryWriter(File.Create(fichier)))
        {
            // The counts given above go in as little-endian shorts at offsets 32, 34 and 36.
            byte[] param = new byte[48];
            BitConverter.GetBytes((short)8).CopyTo(param, 32);
            BitConverter.GetBytes((short)18).CopyTo(param, 34);
            BitConverter.GetBytes((short)2).CopyTo(param, 36);
            ecrivain.Write(param);
            byte[] patient = new byte[512];
            System.Text.Encoding.ASCII.GetBytes("DUPONT").CopyTo(patient, 447);
            ecrivain.Write(patient);
            for (int z = 0; z < 2; z++)
                for (int ligne = 0; ligne < 8; ligne++)
                    for (int i = 0; i < 18; i++)
                        ecrivain.Write((short)(ligne >= 4 ? 1000 * Math.Round(Math.Sin(Math.PI / 2 * i)) : 0));
        }
        return fichier;
    }

    [Fact]
    public void AtysFiltreRedresseEtTourneChaqueCoupe()
    {
        CImageTroisD volume = new CImageTroisD();
        volume.OuvertureAtys(Volumes.Nom(EcrireAtys(Path.Combine(Volumes.Dossier(), "v.atys"))), new ProgressBar());
        Assert.Equal(new[] { 8, 8, 2 }, new[] { volume.largeur, volume.hauteur, volume.profondeur });
        Assert.Equal("DUPONT", new string(volume.getInfoAtys()));
        // Rotation : la ligne brute k devient la colonne 7 - k.
        Assert.Equal(0, volume.getVoxelImage(7, 3, 1));
        Assert.True(volume.getVoxelImage(0, 3, 1) > 100);
    }

    // Répond au dialogue d'ouverture de mono : type de fichier (indice du filtre, 0 sans filtre),
    // chemin tapé, Ouvrir.
    static void Repondre(string fichier, int type)
    {
        // A WinForms timer ticks on the UI thread, so it runs inside the modal dialog's message
        // loop while ShowDialog blocks the menu handler; that is why it must be started before the
        // handler is called.
        Timer reponse = new Timer { Interval = 50 };
        reponse.Tick += (s, e) =>
        {
            Form dialogue = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
            if (dialogue == null) return;
            reponse.Stop();
            // The exact-type test skips ComboBox subclasses; the first list kept is the file-type
            // filter and the second holds the typed path.
            ComboBox[] listes = dialogue.Controls.Cast<Control>().Where(c => c.GetType() == typeof(ComboBox)).Cast<ComboBox>().ToArray();
            // Types count from 1 here, so type 2 selects entry 1 and type 0 leaves the filter as
            // it is.
            if (type > 0) listes[0].SelectedIndex = type - 1;
            listes[1].Text = fichier;
            ((Button)dialogue.AcceptButton).PerformClick();
        };
        reponse.Start();
    }

    [Fact]
    public void OuvrirParDessusRepartDeZeroEtAtysLitSonDossier()
    {
        string dossier = Volumes.Dossier();
        string config = Path.Combine(dossier, CImageTroisD.FICHIER_CONFIG);
        // The copied configuration must contain K=0.2; otherwise Replace changes nothing and the
        // check on ParamK fails.
        File.WriteAllText(config, File.ReadAllText(config).Replace("K=0.2", "K=0.7"));
        using (Form1 fenetre = new Form1())
        {
            fenetre.Show();
            // Atys en premier volume : la configuration vient de son dossier.
            Repondre(EcrireAtys(Path.Combine(dossier, "v.atys")), 0);
            Volumes.Appeler(fenetre, "menuItemOuvrirAtys_Click", null, EventArgs.Empty);
            CImageTroisD atys = ClassificationTests.Champ<CImageTroisD>(fenetre, "images3D");
            atys.LireConfig();
            Assert.Equal(0.7, atys.ParamK);
            // Un volume de 16 coupes, la coupe Z à 12 et le cube, puis un de 4 par-dessus :
            // curseurs à 0, plus de cube et une vue faite pour le nouveau volume.
            Repondre(Volumes.Ecrire(Path.Combine(dossier, "grand.ham"), 16, 16, 16, Valeur), 2);
            Volumes.Appeler(fenetre, "menuItemOuvrir_Click", null, EventArgs.Empty);
            TrackBar coupeZ = ClassificationTests.Champ<TrackBar>(fenetre, "trackBarZ");
            // Slice 12 exists only in the 16-slice volume; with 4 slices, the check below expects
            // the cursor back at 0.
            coupeZ.Value = 12;
            Volumes.Appeler(fenetre, "menuItemCube_Click", null, EventArgs.Empty);
            Repondre(Volumes.Ecrire(Path.Combine(dossier, "petit.ham"), 8, 8, 4, Valeur), 2);
            Volumes.Appeler(fenetre, "menuItemOuvrir_Click", null, EventArgs.Empty);
            CImageTroisD petit = ClassificationTests.Champ<CImageTroisD>(fenetre, "images3D");
            Assert.Equal(new[] { 8, 8, 4 }, new[] { petit.largeur, petit.hauteur, petit.profondeur });
            Assert.Equal(0, coupeZ.Value);
            Assert.Null(ClassificationTests.Champ<FormOpengl>(fenetre, "fogl"));
            COpenGL vue = ClassificationTests.Champ<COpenGL>(fenetre, "fenetreOpenGL");
            Assert.Same(petit, typeof(COpenGL).GetField("image3D", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(vue));
        }
    }

    [Fact]
    public void FermerRendLaMemoireDuVolume()
    {
        CImageTroisD volume = Volumes.Ouvrir(16, 16, 16, (x, y, z) => 1);
        byte* image = volume.image;
        volume.ReleaseResources();
        Assert.True(volume.image == null);
        // A new block of the same 4096 bytes landing at or below the old address shows that the
        // memory was handed back; this holds only while no other test uses the native heap at the
        // same time.
        Assert.True((byte*)Module1.malloc(16 * 16 * 16) <= image);
    }
}

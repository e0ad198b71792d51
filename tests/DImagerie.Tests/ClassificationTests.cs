/*
 * End-to-end tests of Form1's k-means classification and ground-truth handlers on small synthetic
 * volumes. Champ reads the form's private fields by reflection, and a timer answers the modal
 * Classification dialog from inside the UI loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using DImagerie;
using Xunit;

public unsafe class ClassificationTests
{
    internal static T Champ<T>(Form1 fenetre, string nom)
    {
        // GetField returns null for an unknown name, so a misspelled field fails with a
        // NullReferenceException.
        return (T)typeof(Form1).GetField(nom, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(fenetre);
    }

    [Fact]
    public void LaClassificationSepareLesDeuxTextures()
    {
        // Moitié gauche presque uniforme, moitié droite en damier ; binarisation globale de la
        // configuration, puis Variance et Contraste cochés, deux classes.
        string dossier = Volumes.Dossier();
        string config = Path.Combine(dossier, CImageTroisD.FICHIER_CONFIG);
        // Only the binarisation type changes; the global threshold stays as configured.
        File.WriteAllText(config, File.ReadAllText(config).Replace("TypeBinarisation=2", "TypeBinarisation=1"));
        // For x < 16, voxels alternate between 100 and 104; for x ≥ 16, they form a 0/255
        // checkerboard.
        CImageTroisD volume = Volumes.Ouvrir(32, 16, 16, (x, y, z) => (byte)(x < 16 ? 100 + (x + y + z) % 2 * 4 : (x + y + z) % 2 * 255), dossier);
        using (Form1 fenetre = new Form1())
        {
            fenetre.Show();
            Volumes.Fixer(fenetre, "images3D", volume);
            // menuItem_kmeans_Click blocks in the modal dialog, so this 50 ms timer polls for it
            // by title. It stops itself so it acts once, ticks both boxes, calls the handler a
            // click would call, then presses the dialog's accept button.
            Timer reponse = new Timer { Interval = 50 };
            reponse.Tick += (s, e) =>
            {
                Form dialogue = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Classification");
                if (dialogue == null) return;
                reponse.Stop();
                Champ<CheckBox>(fenetre, "Variance").Checked = true;
                Volumes.Appeler(fenetre, "Choix_Caracteristique_Click", Champ<CheckBox>(fenetre, "Variance"), EventArgs.Empty);
                Champ<CheckBox>(fenetre, "Contraste").Checked = true;
                Volumes.Appeler(fenetre, "Choix_Caracteristique_Click", Champ<CheckBox>(fenetre, "Contraste"), EventArgs.Empty);
                ((Button)dialogue.AcceptButton).PerformClick();
            };
            reponse.Start();
            Volumes.Appeler(fenetre, "menuItem_kmeans_Click", null, EventArgs.Empty);
        }
        // A non-null imageNiBlack shows the binarisation ran before classification.
        Assert.NotEqual(IntPtr.Zero, (IntPtr)volume.imageNiBlack);
        // Labels are sampled on row y = 8, z = 8, at x = 4 (left) and x = 27 (right).
        byte gauche = volume.imageSegmente[(8 * 16 + 8) * 32 + 4], droite = volume.imageSegmente[(8 * 16 + 8) * 32 + 27];
        Assert.NotEqual(gauche, droite);
        for (int z = 0; z < 16; z++)
            for (int y = 0; y < 16; y++)
                for (int x = 0; x < 32; x++)
                    if (x < 13 || x > 18)
                        Assert.Equal(x < 16 ? gauche : droite, volume.imageSegmente[(z * 16 + y) * 32 + x]);
    }

    [Fact]
    public void LaVeriteTerrainRemplitSesBoitesCoupeesAuVolume()
    {
        CImageTroisD volume = Volumes.Ouvrir(8, 8, 8, (x, y, z) => 0);
        XmlDocument document = new XmlDocument();
        // The second region reaches outside the 8³ volume (x up to 20, y from -4) and covers only
        // z = 6. Bounds are inclusive.
        document.LoadXml("<verite><region niveau=\"85\" xmin=\"0\" xmax=\"3\" ymin=\"0\" ymax=\"7\" zmin=\"0\" zmax=\"7\"/>"
            + "<region niveau=\"255\" xmin=\"2\" xmax=\"20\" ymin=\"-4\" ymax=\"1\" zmin=\"6\" zmax=\"6\"/></verite>");
        using (Form1 fenetre = new Form1())
        {
            Volumes.Fixer(fenetre, "images3D", volume);
            Volumes.Appeler(fenetre, "genererVeriteTerrain", document);
            // Generating the ground truth switches the display choice to 4.
            Assert.Equal(4, Champ<int>(fenetre, "ChoixAffichage"));
        }
        for (int z = 0; z < 8; z++)
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                    Assert.Equal(z == 6 && y <= 1 && x >= 2 ? 255 : x <= 3 ? 85 : 0, volume.imageSegmente[(z * 8 + y) * 8 + x]);
    }
}

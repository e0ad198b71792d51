/*
 * Checks region growing on a bright block in two ways. One calls CroissanceDeRegion directly and
 * reads its native coordinate list and triangle mesh. The other goes through the main window,
 * where the extract-region menu arms a click on the preview and closing the volume hides the mesh
 * checkbox.
 */
using System;
using System.Windows.Forms;
using DImagerie;
using Xunit;

public unsafe class RegionTests
{
    [Fact]
    public void LaCroissanceRendLeBlocEtLeMaillageDeSaSurface()
    {
        CImageTroisD volume = Volumes.Ouvrir(16, 16, 16, (x, y, z) =>
            (byte)(x >= 4 && x < 8 && y >= 5 && y < 9 && z >= 6 && z < 10 ? 200 + (x + y) % 3 : 50));
        // The seed (5, 6, 7) lies inside the 4 × 4 × 4 block; growth must cover the 200 to 202
        // spread and leave out the 50 background, giving 64 voxels.
        Assert.Equal(64, volume.CroissanceDeRegion(5, 6, 7));
        Coord3D* region = (Coord3D*)Volumes.Champ(volume, "tempCroissanceRegion");
        for (int i = 0; i < 64; i++)
        {
            Assert.InRange(region[i].x, 4, 7);
            Assert.InRange(region[i].y, 5, 8);
            Assert.InRange(region[i].z, 6, 9);
        }
        CMaillageTriangleChRegion* maillage = volume.maillage;
        // Only the outer faces count: 6 sides of 4 × 4 = 16 voxel faces, 2 triangles each, 192 in
        // all.
        Assert.Equal(6 * 16 * 2, maillage->nbTriangles);
        for (int i = 0; i < maillage->nbTriangles * 3; i++)
        {
            float* s = maillage->sommets + 3 * i;
            // Vertices map to −1..1 over 16 voxels, with y flipped: x 4..8 gives −0.5..0, y 5..9
            // gives 0.375..−0.125, and z 6..10 gives −0.25..0.25.
            Assert.InRange(s[0], 2f * 4 / 16 - 1, 2f * 8 / 16 - 1);
            Assert.InRange(s[1], 1 - 2f * 9 / 16, 1 - 2f * 5 / 16);
            Assert.InRange(s[2], 2f * 6 / 16 - 1, 2f * 10 / 16 - 1);
        }
    }

    [Fact]
    public void LeClicDeLApercuFaitCroitreLaRegionEtFermerEmporteSonMaillage()
    {
        string dossier = Volumes.Dossier() + System.IO.Path.DirectorySeparatorChar;
        CImageTroisD volume = Volumes.Ouvrir(16, 16, 16, (x, y, z) => (byte)(x >= 4 && x < 8 && y >= 4 && y < 8 && z < 4 ? 200 : 50), dossier);
        using (Form1 fenetre = new Form1())
        {
            fenetre.Show();
            Volumes.Fixer(fenetre, "images3D", volume);
            Volumes.Fixer(fenetre, "fenetreOpenGL", new COpenGL(fenetre, 400, 400, 10, 10, volume, dossier));
            PictureBox apercu = ClassificationTests.Champ<PictureBox>(fenetre, "pictureBox1");
            CheckBox maillage = ClassificationTests.Champ<CheckBox>(fenetre, "checkBoxMaillage");
            // 5/16 of the preview's width and height falls on voxel 5 in x and y, inside the
            // bright 4..7 square.
            MouseEventArgs clic = new MouseEventArgs(MouseButtons.Left, 1, 5 * apercu.Width / 16, 5 * apercu.Height / 16, 0);
            Volumes.Appeler(fenetre, "menuItemExtraireRegion_Click", null, EventArgs.Empty);
            Volumes.Appeler(fenetre, "pictureBox1_MouseClick", apercu, clic);
            Assert.Equal(6 * 16 * 2, volume.maillage->nbTriangles);
            Assert.True(maillage.Visible);
            // Fermer : plus de case du maillage, et un clic armé avant ne fait rien.
            Volumes.Appeler(fenetre, "menuItemExtraireRegion_Click", null, EventArgs.Empty);
            Volumes.Appeler(fenetre, "menuItemFermer_Click", null, EventArgs.Empty);
            Assert.False(maillage.Visible);
            // No assertion follows: this call only has to finish without an exception.
            Volumes.Appeler(fenetre, "pictureBox1_MouseClick", apercu, clic);
        }
    }
}

/*
 * Main window of a 3D volume viewer. It reads a volume file into a CImageTroisD, builds its
 * textures, and shows it in a COpenGL view in the upper left panel, with slice sliders, camera
 * choices and a 2D preview of the current slice in the right panel. Opening creates images3D
 * before fenetreOpenGL, and closing releases the view before the volume, since the view is built
 * from the volume. Menu handlers run the volume's processing (binarisation, Fourier transform and
 * synthesis, autocorrelation, extraction from a clicked voxel, classification) and rebuild the
 * textures in the mode kept in ChoixAffichage. Fourier synthesis shares a phase buffer and its
 * element count with Module1 across calls, and the preview box gets mouse handlers that are added
 * and removed through the shared Bouge field.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;

namespace DImagerie
{
	/// <summary>
	/// Description récapitulative de Form1.
	/// </summary>
	public partial class Form1 : System.Windows.Forms.Form
	{
		/// <summary>
		/// Separate window used by the cube mode. timer1_Tick reads it on every tick, and
		/// checkBoxCube_CheckedChanged stops the timer before releasing it and setting it to null.
		/// </summary>
		FormOpengl fogl;
		/// <summary>
		/// Folder of the last opened file, ending in a separator; it is passed to the volume and to
		/// each new view.
		/// </summary>
		string chemin;
		//gestion des composantes de caractérisation
		System.Windows.Forms.Form param;
		Button stop;
		Button check;
		/// <summary>
		/// Text boxes that pictureBox1_Paint fills from the Haralick results of the selection
		/// square.
		/// </summary>
		private System.Windows.Forms.TextBox average;
		private System.Windows.Forms.TextBox variance;
		private System.Windows.Forms.TextBox maxp;
		private System.Windows.Forms.TextBox angularSecondMoment;
		private System.Windows.Forms.TextBox textureContraste;
		private System.Windows.Forms.TextBox correlation;
		private System.Windows.Forms.TextBox entropie;
		private System.Windows.Forms.TextBox homogeneite;
		private System.Windows.Forms.TextBox contraste;
		private System.Windows.Forms.TextBox sumAvg;
		private System.Windows.Forms.TextBox sumEntropie;
		private System.Windows.Forms.TextBox diffEntropie;
		private System.Windows.Forms.TextBox correlationMeasure;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
		/// <summary>
		/// Holds whichever mouse handler was last added to pictureBox1: the Haralick square's move
		/// handler or the one-shot click of region extraction. The same delegate can then be
		/// removed later.
		/// </summary>
		MouseEventHandler Bouge;
		/// <summary>
		/// Set by each accepted mouse move and cleared by pictureBox1_Paint, so the features are
		/// computed once per move and not on every repaint.
		/// </summary>
		bool change;
		/// <summary>
		/// Top-left corner of the selection square. It is in preview pixels after a move and in
		/// voxel coordinates once pictureBox1_Paint has rescaled it; carreLarg is the side, set to
		/// 20.
		/// </summary>
		int carreX;
		int carreY;
		int carreLarg;
		/// <summary>
		/// Texture mode last passed to preparationTexture: 0 normal, 1 binary, 2 autocorrelation, 3
		/// FFT, 4 segmented, 5 phase. The visualisation handlers compare against it to skip
		/// rebuilding the mode already shown.
		/// </summary>
		int ChoixAffichage;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItemFichier;
		private System.Windows.Forms.MenuItem menuItemOuvrir;
		private System.Windows.Forms.MenuItem menuItemFermer;
		private System.Windows.Forms.MenuItem menuItemQuitter;
		/// <summary>
		/// The 3D view of images3D. Each successful open creates it and Fermer releases it and sets
		/// it to null.
		/// </summary>
		COpenGL fenetreOpenGL;
		private System.Windows.Forms.MenuItem menuItemTraitement;
		CImageTroisD images;
		/// <summary>
		/// The loaded volume, or null. Every load and the close release the old one before
		/// replacing or dropping it.
		/// </summary>
		CImageTroisD images3D;
		int splitback;
		
		/// <summary>
		/// Slice positions on the view's 0 to 255 scale, or -1 when that slice is off. Each one is
		/// set together with the matching setTexture call.
		/// </summary>
		int indX;
		int indY;
		int indZ;
		
		int ClickMouse;
		int XMouse;
		int YMouse;
		int ZMouse;
		int RayonMouse;
		unsafe CMaillageTriangleChRegion* maillage;

        private MenuItem menuItemVisualisation;
        private Timer timer1;
        private PictureBox pictureBoxBin;
        private TextBox seuil;
        private GroupBox StatistiqueOrdre2;
        private GroupBox ComposanteConnexe;
        private CheckBox Uniformite;
        private CheckBox Homogeneite;
        private CheckBox Entropie;
        private CheckBox Correlation;
        private CheckBox Contraste;
        private CheckBox Variance;
        private CheckBox Moyenne;
        private GroupBox Quantification;
        private TrackBar trackBarQuantification;
        private TextBox textBoxQuantification;
        private GroupBox TailleRegion;
        private TrackBar trackBarTailleRegion;
        private TextBox textBoxTailleRegion;
        private CheckBox VolumeMoyen;
        private CheckBox CompaciteVariance;
        private CheckBox CompaciteMoyenne;
        private CheckBox Quantite;
        private GroupBox TailleRegion1;
        private TrackBar trackBarTailleRegion1;
        private TextBox textBoxTailleRegion1;
        private GroupBox Directionalite;
        private CheckBox RoseDesDirections;
        private GroupBox TailleRegion2;
        private TrackBar trackBarTailleRegion2;
        private TextBox textBoxTailleRegion2;
        private Button Annuler;
        private Button Ok;
        private GroupBox Kmeans;
        private GroupBox nbClasse;
        private TrackBar trackBarNbClass;
        private TextBox textBoxNbClass;
        private NumericUpDown numericUpDownNbIteration;
        private GroupBox groupBoxOption;
        private CheckBox checkBoxNonrebinarisation;
        private CheckBox checkBoxBinarisationConfiguration;
        private CheckBox checkBoxWavelet;
        /// <summary>
        /// Per-feature on/off flags, read and written as bytes by SwitchChoice and passed to the
        /// classification. The slot of each checkbox is chosen in Choix_Caracteristique_Click and
        /// Choix_Caracteristique_Click1.
        /// </summary>
        private unsafe bool* CaracteristiqueChoose;
        /// <summary>
        /// Classification parameters set by the dialog's handlers: quantification by
        /// Choix_Quantification_Click, window sizes by Choix_Region_Click, and class and iteration
        /// counts by their own handlers.
        /// </summary>
        int quantification;
        int Ordre2Size;
        int ComposanteConnexeSize;
        int waveletSize;
        String waveletType;
        int nbdecomposition;
        int RoseSize;
        int nbClassKmeans;
        int nbIterationKmeans;
        /// <summary>
        /// When true, menuItem_kmeans_Click skips binarisation; it is toggled by
        /// Choix_non_Rebinarisation_Click.
        /// </summary>
        bool notrebinarisation;

        private MenuItem menuItemNormaleVisu;
        private MenuItem menuItemImageSegmente;
        private MenuItem menuItemExtraireRegion;
        private PictureBox pictureBox1;
        private ProgressBar progressBar1;
        private Label labelChargement;
        private GroupBox BoxCommande;
        private TextBox textBoxSizeCube;
        private CheckBox checkBoxCube;
        private TrackBar trackBarCube;
        private TrackBar trackBarZ;
        private TrackBar trackBarY;
        private TrackBar trackBarX;
        private CheckBox checkZ;
        private CheckBox checkY;
        private CheckBox checkX;
        private RadioButton radioFree;
        private CheckBox checkRepere;
        private RadioButton radioTrackBall;
        private CheckBox checkBoxMaillage;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private SplitContainer splitContainer3;
        private PictureBox pictureBox2;
        private PictureBox pictureBox3;
		/// <summary>
		/// Variable nécessaire au concepteur.
		/// </summary>
		System.ComponentModel.IContainer components;

		/// <summary>
		/// Nettoyage des ressources utilisées.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposes only what was registered in components, here the main menu and timer1.
			// Child controls are disposed through base.Dispose.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
			#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
            this.menuItemFichier = new System.Windows.Forms.MenuItem();
            this.menuItemOuvrir = new System.Windows.Forms.MenuItem();
            this.menuItemFermer = new System.Windows.Forms.MenuItem();
            this.menuItemQuitter = new System.Windows.Forms.MenuItem();
            this.menuItemTraitement = new System.Windows.Forms.MenuItem();
            this.menuItemExtraireRegion = new System.Windows.Forms.MenuItem();
            this.menuItemVisualisation = new System.Windows.Forms.MenuItem();
            this.menuItemNormaleVisu = new System.Windows.Forms.MenuItem();
            this.menuItemImageSegmente = new System.Windows.Forms.MenuItem();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.labelChargement = new System.Windows.Forms.Label();
            this.BoxCommande = new System.Windows.Forms.GroupBox();
            this.textBoxSizeCube = new System.Windows.Forms.TextBox();
            this.checkBoxCube = new System.Windows.Forms.CheckBox();
            this.trackBarCube = new System.Windows.Forms.TrackBar();
            this.trackBarZ = new System.Windows.Forms.TrackBar();
            this.trackBarY = new System.Windows.Forms.TrackBar();
            this.trackBarX = new System.Windows.Forms.TrackBar();
            this.checkZ = new System.Windows.Forms.CheckBox();
            this.checkY = new System.Windows.Forms.CheckBox();
            this.checkX = new System.Windows.Forms.CheckBox();
            this.radioFree = new System.Windows.Forms.RadioButton();
            this.checkRepere = new System.Windows.Forms.CheckBox();
            this.radioTrackBall = new System.Windows.Forms.RadioButton();
            this.checkBoxMaillage = new System.Windows.Forms.CheckBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.BoxCommande.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarCube)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarZ)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarY)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarX)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemFichier,
            this.menuItemTraitement,
            this.menuItemVisualisation});
            // 
            // menuItemFichier
            // 
            this.menuItemFichier.Index = 0;
            this.menuItemFichier.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemOuvrir,
            this.menuItemFermer,
            this.menuItemQuitter});
            this.menuItemFichier.Text = "Fichier";
            // 
            // menuItemOuvrir
            // 
            this.menuItemOuvrir.Index = 0;
            this.menuItemOuvrir.Text = "Ouvrir";
            this.menuItemOuvrir.Click += new System.EventHandler(this.menuItemOuvrir_Click);
            // 
            // menuItemFermer
            // 
            this.menuItemFermer.Enabled = false;
            this.menuItemFermer.Index = 1;
            this.menuItemFermer.Text = "Fermer";
            this.menuItemFermer.Click += new System.EventHandler(this.menuItemFermer_Click);
            // 
            // menuItemQuitter
            // 
            this.menuItemQuitter.Index = 2;
            this.menuItemQuitter.Text = "Quitter";
            this.menuItemQuitter.Click += new System.EventHandler(this.menuItemQuitter_Click);
            // 
            // menuItemTraitement
            // 
            this.menuItemTraitement.Index = 1;
            this.menuItemTraitement.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemExtraireRegion});
            this.menuItemTraitement.Text = "Traitement";
            // 
            // menuItemExtraireRegion
            // 
            this.menuItemExtraireRegion.Index = 0;
            this.menuItemExtraireRegion.Text = "Extraire région";
            this.menuItemExtraireRegion.Click += new System.EventHandler(this.menuItemExtraireRegion_Click);
            // 
            // menuItemVisualisation
            // 
            this.menuItemVisualisation.Index = 2;
            this.menuItemVisualisation.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItemNormaleVisu,
            this.menuItemImageSegmente});
            this.menuItemVisualisation.Text = "Visualisation";
            // 
            // menuItemNormaleVisu
            // 
            this.menuItemNormaleVisu.Index = 0;
            this.menuItemNormaleVisu.Text = "Image Normale";
            this.menuItemNormaleVisu.Click += new System.EventHandler(this.menuItemNormaleVisu_Click);
            // 
            // menuItemImageSegmente
            // 
            this.menuItemImageSegmente.Index = 1;
            this.menuItemImageSegmente.Text = "Image Segmenté";
            this.menuItemImageSegmente.Click += new System.EventHandler(this.menuItemImageSegmente_Click);
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(163, 357);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(256, 256);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 10;
            this.pictureBox1.TabStop = false;
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(163, 649);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(256, 16);
            this.progressBar1.TabIndex = 11;
            // 
            // labelChargement
            // 
            this.labelChargement.Location = new System.Drawing.Point(11, 649);
            this.labelChargement.Name = "labelChargement";
            this.labelChargement.Size = new System.Drawing.Size(128, 16);
            this.labelChargement.TabIndex = 12;
            this.labelChargement.Text = "Chargement des images";
            // 
            // BoxCommande
            // 
            this.BoxCommande.Controls.Add(this.textBoxSizeCube);
            this.BoxCommande.Controls.Add(this.checkBoxCube);
            this.BoxCommande.Controls.Add(this.trackBarCube);
            this.BoxCommande.Controls.Add(this.trackBarZ);
            this.BoxCommande.Controls.Add(this.trackBarY);
            this.BoxCommande.Controls.Add(this.trackBarX);
            this.BoxCommande.Controls.Add(this.checkZ);
            this.BoxCommande.Controls.Add(this.checkY);
            this.BoxCommande.Controls.Add(this.checkX);
            this.BoxCommande.Controls.Add(this.radioFree);
            this.BoxCommande.Controls.Add(this.checkRepere);
            this.BoxCommande.Controls.Add(this.radioTrackBall);
            this.BoxCommande.Location = new System.Drawing.Point(67, 29);
            this.BoxCommande.Name = "BoxCommande";
            this.BoxCommande.Size = new System.Drawing.Size(392, 288);
            this.BoxCommande.TabIndex = 13;
            this.BoxCommande.TabStop = false;
            this.BoxCommande.Text = "Commandes";
            // 
            // textBoxSizeCube
            // 
            this.textBoxSizeCube.Location = new System.Drawing.Point(16, 258);
            this.textBoxSizeCube.Name = "textBoxSizeCube";
            this.textBoxSizeCube.Size = new System.Drawing.Size(45, 20);
            this.textBoxSizeCube.TabIndex = 16;
            this.textBoxSizeCube.Visible = false;
            // 
            // checkBoxCube
            // 
            this.checkBoxCube.AutoSize = true;
            this.checkBoxCube.Location = new System.Drawing.Point(16, 235);
            this.checkBoxCube.Name = "checkBoxCube";
            this.checkBoxCube.Size = new System.Drawing.Size(51, 17);
            this.checkBoxCube.TabIndex = 15;
            this.checkBoxCube.Text = "Cube";
            this.checkBoxCube.UseVisualStyleBackColor = true;
            this.checkBoxCube.Visible = false;
            // 
            // trackBarCube
            // 
            this.trackBarCube.Location = new System.Drawing.Point(96, 235);
            this.trackBarCube.Name = "trackBarCube";
            this.trackBarCube.Size = new System.Drawing.Size(288, 45);
            this.trackBarCube.TabIndex = 14;
            this.trackBarCube.Visible = false;
            // 
            // trackBarZ
            // 
            this.trackBarZ.Location = new System.Drawing.Point(96, 184);
            this.trackBarZ.Name = "trackBarZ";
            this.trackBarZ.Size = new System.Drawing.Size(288, 45);
            this.trackBarZ.TabIndex = 13;
            this.trackBarZ.Scroll += new System.EventHandler(this.trackBarZ_Scroll);
            // 
            // trackBarY
            // 
            this.trackBarY.Location = new System.Drawing.Point(96, 128);
            this.trackBarY.Name = "trackBarY";
            this.trackBarY.Size = new System.Drawing.Size(288, 45);
            this.trackBarY.TabIndex = 12;
            this.trackBarY.Scroll += new System.EventHandler(this.trackBarY_Scroll);
            // 
            // trackBarX
            // 
            this.trackBarX.Location = new System.Drawing.Point(96, 72);
            this.trackBarX.Name = "trackBarX";
            this.trackBarX.Size = new System.Drawing.Size(288, 45);
            this.trackBarX.TabIndex = 11;
            this.trackBarX.Scroll += new System.EventHandler(this.trackBarX_Scroll);
            // 
            // checkZ
            // 
            this.checkZ.Location = new System.Drawing.Point(16, 184);
            this.checkZ.Name = "checkZ";
            this.checkZ.Size = new System.Drawing.Size(72, 32);
            this.checkZ.TabIndex = 10;
            this.checkZ.Text = "Coupe Z";
            this.checkZ.CheckedChanged += new System.EventHandler(this.checkZ_CheckedChanged);
            // 
            // checkY
            // 
            this.checkY.Location = new System.Drawing.Point(16, 128);
            this.checkY.Name = "checkY";
            this.checkY.Size = new System.Drawing.Size(72, 32);
            this.checkY.TabIndex = 9;
            this.checkY.Text = "Coupe Y";
            this.checkY.CheckedChanged += new System.EventHandler(this.checkY_CheckedChanged);
            // 
            // checkX
            // 
            this.checkX.Location = new System.Drawing.Point(16, 72);
            this.checkX.Name = "checkX";
            this.checkX.Size = new System.Drawing.Size(72, 32);
            this.checkX.TabIndex = 8;
            this.checkX.Text = "Coupe X";
            this.checkX.CheckedChanged += new System.EventHandler(this.checkX_CheckedChanged);
            // 
            // radioFree
            // 
            this.radioFree.Location = new System.Drawing.Point(160, 24);
            this.radioFree.Name = "radioFree";
            this.radioFree.Size = new System.Drawing.Size(96, 24);
            this.radioFree.TabIndex = 7;
            this.radioFree.Text = "Camera Free";
            this.radioFree.CheckedChanged += new System.EventHandler(this.radioFree_CheckedChanged);
            // 
            // checkRepere
            // 
            this.checkRepere.Location = new System.Drawing.Point(280, 24);
            this.checkRepere.Name = "checkRepere";
            this.checkRepere.Size = new System.Drawing.Size(72, 24);
            this.checkRepere.TabIndex = 7;
            this.checkRepere.Text = "Repère";
            this.checkRepere.CheckedChanged += new System.EventHandler(this.checkRepere_CheckedChanged);
            // 
            // radioTrackBall
            // 
            this.radioTrackBall.Location = new System.Drawing.Point(16, 24);
            this.radioTrackBall.Name = "radioTrackBall";
            this.radioTrackBall.Size = new System.Drawing.Size(120, 24);
            this.radioTrackBall.TabIndex = 6;
            this.radioTrackBall.Text = "Camera TrackBall";
            this.radioTrackBall.CheckedChanged += new System.EventHandler(this.radioTrackBall_CheckedChanged);
            // 
            // checkBoxMaillage
            // 
            this.checkBoxMaillage.AutoSize = true;
            this.checkBoxMaillage.Checked = true;
            this.checkBoxMaillage.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkBoxMaillage.Location = new System.Drawing.Point(14, 470);
            this.checkBoxMaillage.Name = "checkBoxMaillage";
            this.checkBoxMaillage.Size = new System.Drawing.Size(114, 17);
            this.checkBoxMaillage.TabIndex = 14;
            this.checkBoxMaillage.Text = "Afficher le maillage";
            this.checkBoxMaillage.UseVisualStyleBackColor = true;
            this.checkBoxMaillage.Visible = false;
            this.checkBoxMaillage.CheckedChanged += new System.EventHandler(this.checkBoxMaillage_CheckedChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.checkBoxMaillage);
            this.splitContainer1.Panel2.Controls.Add(this.BoxCommande);
            this.splitContainer1.Panel2.Controls.Add(this.labelChargement);
            this.splitContainer1.Panel2.Controls.Add(this.progressBar1);
            this.splitContainer1.Panel2.Controls.Add(this.pictureBox1);
            this.splitContainer1.Size = new System.Drawing.Size(987, 683);
            this.splitContainer1.SplitterDistance = 475;
            this.splitContainer1.TabIndex = 10;
            this.splitContainer1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer1_SplitterMoved);
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer2.Size = new System.Drawing.Size(475, 683);
            this.splitContainer2.SplitterDistance = 491;
            this.splitContainer2.TabIndex = 11;
            this.splitContainer2.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitContainer2_SplitterMoved);
            // 
            // splitContainer3
            // 
            this.splitContainer3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.Location = new System.Drawing.Point(0, 0);
            this.splitContainer3.Name = "splitContainer3";
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.pictureBox2);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.pictureBox3);
            this.splitContainer3.Size = new System.Drawing.Size(471, 184);
            this.splitContainer3.SplitterDistance = 239;
            this.splitContainer3.TabIndex = 0;
            // 
            // pictureBox2
            // 
            this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
            this.pictureBox2.Location = new System.Drawing.Point(-3, 1);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(243, 181);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox2.TabIndex = 0;
            this.pictureBox2.TabStop = false;
            // 
            // pictureBox3
            // 
            this.pictureBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
            this.pictureBox3.Location = new System.Drawing.Point(3, 3);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(220, 178);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox3.TabIndex = 0;
            this.pictureBox3.TabStop = false;
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(987, 683);
            this.Controls.Add(this.splitContainer1);
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "Imagerie 3D";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.BoxCommande.ResumeLayout(false);
            this.BoxCommande.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarCube)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarZ)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarY)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.trackBarX)).EndInit();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion


		#region Méthodes Aggregates

		//---------------------------------------------------------------------

		// Description : méthode d'émission du signal de fermeture de l'application.
		// Cette méthode arrête la fenêtre OpenGL, puis ferme l'application.
		private void menuItemQuitter_Click(object sender, System.EventArgs e)
		{
			// Releases the view, the volume and the cube window, each only when set, before
			// closing the form. The view goes first since it was built on the volume.
			if(fenetreOpenGL!=null) 
			{
				fenetreOpenGL.ReleaseResources();
			}
			if(images3D!=null) 
			{
				images3D.ReleaseResources();
			}
			if(fogl!=null)
			{
				fogl.ReleaseResources();
			}
			
			this.Close();
			Module1.exit(-1);
			
		}

		// Description : méthode d'émission du signal de fermeture du fichier.
		// Cette méthode ferme la fenêtre OpenGL, ferme l'objet CImageTroisD puis
		// met le bouton fermer fichier hors service.
		private void menuItemFermer_Click(object sender, System.EventArgs e)
		{
			if(fenetreOpenGL!=null) 
			{
				// The boxes are cleared while fenetreOpenGL is still set, because their handlers
				// send null textures to it. Setting the slider values raises no Scroll, so no
				// slice is requested.
				checkX.Checked=false;
				checkY.Checked=false;
				checkZ.Checked=false;
				trackBarX.Value=0;
				trackBarY.Value=0;
				trackBarZ.Value=0;
				radioTrackBall.Checked=false;
				radioFree.Checked=false;
				checkRepere.Checked=false;
				// Ends the cube mode, whose timer and window read the volume released below.
				checkBoxCube.Checked=false;
				// The mesh goes with the view, and so does its toggle.
				checkBoxMaillage.Visible=false;
				BoxCommande.Enabled=false;
				pictureBox1.Image=null;

				fenetreOpenGL.ReleaseResources();
				fenetreOpenGL=null;
			}
			if(images3D!=null) 
			{
				images3D.ReleaseResources();
				images3D=null;
			}
			// Stays disabled until the next successful open turns it back on.
			menuItemFermer.Enabled=false;
		}

		//---------------------------------------------------------------------

		//COMMANDE DE VISUALISATION---------------------------------------------

		// Description : méthode d'émission du signal de contrôle du bouton de sectionnement du volume (largeur).
		// Cette méthode active ou désactive le contrôle de sectionnement sur la largeur du volume 3D dans la fenêtre OpenGL.
		private unsafe void checkX_CheckedChanged(object sender, System.EventArgs e)  
		{
			// When checked, the slider is enabled and the current slice is sent at once. The slice
			// index is scaled to the view's 256 range: index 64 in a width of 128 gives 128.
			if(checkX.Checked==true) 
			{
				trackBarX.Enabled=true;
				int posX;
				posX=(int)((trackBarX.Value*256d)/images3D.largeur);
				indX=posX;
				fenetreOpenGL.setTextureX(images3D.getTabX(trackBarX.Value),(posX));
			}
			else
			{
				// Unchecking sends a null texture and -1 so the view drops this slice. Only this
				// branch checks that the view exists.
				indX=-1;
				trackBarX.Enabled=false;
				if(fenetreOpenGL!=null) 
				{
					fenetreOpenGL.setTextureX(null,indX);
				}
			}
		}

		// Description : méthode d'émission du signal de contrôle du bouton de sectionnement du volume (hauteur).
		// Cette méthode active ou désactive le contrôle de sectionnement sur la hauteur du volume 3D dans la fenêtre OpenGL.
		private unsafe void checkY_CheckedChanged(object sender, System.EventArgs e)
		{
			if(checkY.Checked==true) 
			{
				trackBarY.Enabled=true;
				int posY;
				// The height position is flipped before it goes to the view. With a height of 200
				// and the slider at 50, posY is 64 and 192 is sent, while indY keeps the unflipped
				// 64.
				posY=(int)((trackBarY.Value*256d)/images3D.hauteur);
				indY=posY;
				fenetreOpenGL.setTextureY(images3D.getTabY(trackBarY.Value),256-(posY));
			}
			else
			{
				indY=-1;
				trackBarY.Enabled=false;
				if(fenetreOpenGL!=null) 
				{
					fenetreOpenGL.setTextureY(null,indY);
				}
			}
		}

		// Description : méthode d'émission du signal de contrôle du bouton de sectionnement du volume (profondeur).
		// Cette méthode active ou désactive le contrôle de sectionnement sur la profondeur du volume 3D dans la fenêtre OpenGL.
		private unsafe void checkZ_CheckedChanged(object sender, System.EventArgs e)
		{
			if(checkZ.Checked==true) 
			{
				trackBarZ.Enabled=true;
				int posZ;
				// Same scaling as width: depth 64 with the slider at 16 gives 64.
				posZ=(int)((trackBarZ.Value*256d)/images3D.profondeur);
				indZ=posZ;
				fenetreOpenGL.setTextureZ(images3D.getTabZ(trackBarZ.Value),posZ);
			}
			else
			{
				indZ=-1;
				trackBarZ.Enabled=false;
				if(fenetreOpenGL!=null) 
				{
					fenetreOpenGL.setTextureZ(null,indZ);
				}
			}
		}

		// Description : méthode d'émission du signal de contrôle de la position du curseur sur
		// les valeurs de la largeur du volume.
		// Cette méthode modifie l'indice de position de la texture de la face du volume en fonction
		// de la position du curseur.
		private unsafe void trackBarX_Scroll(object sender, System.EventArgs e)
		{
			if(fenetreOpenGL!=null)
			{

				// After a volume is opened, this slider is enabled only while Coupe X is checked.
				// Scrolling also puts the slice image in the preview, which checking the box does
				// not do.
				pictureBox1.Image=images3D.getImageX(trackBarX.Value);
				int posX;
				posX=(int)((trackBarX.Value*256d)/images3D.largeur);
				indX=posX;
				fenetreOpenGL.setTextureX(images3D.getTabX(trackBarX.Value),(posX));
			}
		}

		// Description : méthode d'émission du signal de contrôle de la position du curseur sur
		// les valeurs de la hauteur du volume.
		// Cette méthode modifie l'indice de position de la texture de la face du volume en fonction
		// de la position du curseur.
		private unsafe void trackBarY_Scroll(object sender, System.EventArgs e)
		{
			if(fenetreOpenGL!=null)
			{
				// Same flip as in checkY_CheckedChanged; the preview shows the Y slice.
				pictureBox1.Image=images3D.getImageY(trackBarY.Value);
				int posY;
				posY=(int)((trackBarY.Value*256d)/images3D.hauteur);
				indY=posY;
				fenetreOpenGL.setTextureY(images3D.getTabY(trackBarY.Value),256-(posY));
			}
		}

		// Description : méthode d'émission du signal de contrôle de la position du curseur sur
		// les valeurs de la profondeur du volume.
		// Cette méthode modifie l'indice de position de la texture de la face du volume en fonction
		// de la position du curseur.
		private unsafe void trackBarZ_Scroll(object sender, System.EventArgs e)
		{
			if(fenetreOpenGL!=null)
			{
				// The Z slider's value also gives the slice used by region extraction, the
				// Haralick features and the binarisation preview.
				pictureBox1.Image=images3D.getImageZ(trackBarZ.Value);
				int posZ;
				posZ=(int)((trackBarZ.Value*256d)/images3D.profondeur);
				indZ=posZ;
				fenetreOpenGL.setTextureZ(images3D.getTabZ(trackBarZ.Value),posZ);
			}
		}

		// Description : méthode d'émission du signal de contrôle de la sélection du bouton
		// de la caméra TrackBall.
		// Cette méthode active la caméra TrackBall.
		private void radioTrackBall_CheckedChanged(object sender, System.EventArgs e)
		{
			// Acts only when the button becomes checked, so unchecking it (as Fermer and the other
			// radio button do) never reaches the view. 0 selects the trackball camera and 1 the
			// free one.
			if(radioTrackBall.Checked==true)
			{
				radioFree.Checked=false;
				fenetreOpenGL.setChoixCamera(0);
			}
		}

		// Description : méthode d'émission du signal de contrôle de la sélection du bouton
		// de la caméra libre.
		// Cette méthode active la caméra libre.
		private void radioFree_CheckedChanged(object sender, System.EventArgs e)
		{
			if(radioFree.Checked==true)
			{
				radioTrackBall.Checked=false;
				fenetreOpenGL.setChoixCamera(1);
			}
		}


		// Description : méthode d'émission du signal de contrôle de la sélection du bouton
		// du repère OpenGL.
		// Cette méthode affiche ou cache les axes du repère.
		private void checkRepere_CheckedChanged(object sender, System.EventArgs e)
		{
			// Fermer and Ouvrir clear this box while the view still exists, so the call there
			// reaches a live view.
			fenetreOpenGL.setRepere(checkRepere.Checked);
		}

		// Description : méthode d'émission du signal de contrôle de la sélection du bouton
		// de chargement du volume 3D.
		// Cette méthode charge le volume 3D.
		private unsafe void menuItemOuvrir_Click(object sender, System.EventArgs e)
		{
			// The progress bar and label stay shown for the whole call and are hidden at its end,
			// whether or not a file was loaded.
			progressBar1.Visible=true;
			labelChargement.Visible=true;
			OpenFileDialog nomFichier=new OpenFileDialog();
			nomFichier.Title="Charger un Fichier 3D";
			nomFichier.Filter = "3D (*.3d)|*.3d|Fichier Telbenor (*.ham)|*.ham|Raw (*.raw)|*.raw";
			// Slices are turned off before the dialog, while the old view can still take the null
			// textures.
			if(fenetreOpenGL!=null) 
			{
				checkY.Checked=false;
				checkX.Checked=false;
				checkZ.Checked=false;				
			}
			if(nomFichier.ShowDialog(this)==DialogResult.OK && nomFichier.FileName!="")
			{
				// Doubles the last separator, then keeps everything up to and including the first
				// of the pair, so chemin is the folder path ending in a single separator.
				string chemin2=nomFichier.FileName.Insert(nomFichier.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar)+1,System.IO.Path.DirectorySeparatorChar.ToString());
				chemin=chemin2.Substring(0,nomFichier.FileName.LastIndexOf(System.IO.Path.DirectorySeparatorChar)+1);
				// Filter and extension must agree. Substring(Length-3) gives the last three
				// characters for .3d, and Substring(Length-4) the last four for .ham and .raw. A
				// mismatch loads nothing and keeps the current volume.
				if(nomFichier.FilterIndex==1 && nomFichier.FileName.Substring(nomFichier.FileName.Length-1-2).CompareTo(".3d")==0)
				{
					if(images3D!=null)
					{
						images3D.ReleaseResources();
						images3D=null;
					}
					// The order matters: read the file, set the folder, allocate textures, then
					// prepare them in mode 0 with ChoixAffichage set to match. The slider maxima
					// then follow the dimensions: a width of 256 gives 0 to 255.
					images3D=new CImageTroisD();
					images3D.LireFichierStandard(ConvertStringChar(nomFichier.FileName),progressBar1);
					images3D.setChemin(chemin);
					images3D.AllouerTexture();
					ChoixAffichage=0;
					images3D.preparationTexture(progressBar1,0);
					
					trackBarX.Maximum=images3D.largeur-1;
					trackBarY.Maximum=images3D.hauteur-1;
					trackBarZ.Maximum=images3D.profondeur-1;
					pictureBox1.Image=null;
					// All three at -1 means no slice of the new volume is shown.
					indZ=-1;
					indY=-1;
					indX=-1;
				}
				else if(nomFichier.FilterIndex==2 && nomFichier.FileName.Substring(nomFichier.FileName.Length-1-3).CompareTo(".ham")==0)
				{
					if(images3D!=null)
					{
						images3D.ReleaseResources();
						images3D=null;
					}
					images3D=new CImageTroisD();
					images3D.LireFichierTelbenor(ConvertStringChar(nomFichier.FileName),progressBar1);
					images3D.setChemin(chemin);
					
					images3D.AllouerTexture();
					ChoixAffichage=0;
					images3D.preparationTexture(progressBar1,0);
					
					trackBarX.Maximum=images3D.largeur-1;
					trackBarY.Maximum=images3D.hauteur-1;
					trackBarZ.Maximum=images3D.profondeur-1;
					pictureBox1.Image=null;
					indZ=-1;
					indY=-1;
					indX=-1;
				}
				else if(nomFichier.FilterIndex==3 && nomFichier.FileName.Substring(nomFichier.FileName.Length-1-3).CompareTo(".raw")==0)
				{
					// The raw format carries no size, so Form2 supplies height, width and depth.
					// Cancelling Form2 keeps the current volume.
					Form2 f2=new Form2();
					if(f2.ShowDialog() == DialogResult.OK)
					{
						if(images3D!=null)
						{
							images3D.ReleaseResources();
							images3D=null;
						}
						images3D=new CImageTroisD();
						images3D.LireFichierRaw(ConvertStringChar(nomFichier.FileName),f2.Hauteur,f2.Largeur,f2.Profondeur,progressBar1);
						images3D.setChemin(chemin);
						
						images3D.AllouerTexture();
						ChoixAffichage=0;
						images3D.preparationTexture(progressBar1,0);
					
						trackBarX.Maximum=images3D.largeur-1;
						trackBarY.Maximum=images3D.hauteur-1;
						trackBarZ.Maximum=images3D.profondeur-1;
						pictureBox1.Image=null;
						indZ=-1;
						indY=-1;
						indX=-1;
					}
				}
				if(images3D!=null)
				{
					if(fenetreOpenGL!=null) 
					{				
						// When a view already exists, it is released as Fermer does (sliders back
						// to 0, no axes, no cube), since it holds the previous volume and its mesh;
						// a view is then created for the volume and added to the panel.
						trackBarX.Value=0;
						trackBarY.Value=0;
						trackBarZ.Value=0;
						checkRepere.Checked=false;
						checkBoxCube.Checked=false;
						fenetreOpenGL.ReleaseResources();
					}
					// Each successful load gets a new view, added to the upper left panel and
					// drawn at once.
					fenetreOpenGL=new COpenGL (this,400,400,10,10,images3D,chemin);
					splitContainer2.Panel1.Controls.Add(fenetreOpenGL);
					fenetreOpenGL.Draw();
				}
				// Runs whenever the dialog returned OK and a volume is there (the new one, or the
				// previous one when no reader matched).
				if(images3D!=null)
				{
					BoxCommande.Enabled=true;
					trackBarX.Enabled=false;
					trackBarY.Enabled=false;
					trackBarZ.Enabled=false;
					// Checking TrackBall here sends camera 0 to the new view. The sliders stay
					// disabled until their Coupe box is checked.
					radioTrackBall.Checked=true;
					menuItemFermer.Enabled=true;
					checkBoxMaillage.Visible = false;
				}
			}
			progressBar1.Visible=false;
			labelChargement.Visible=false;
		}


		// Description : méthode d'émission du signal de chargement d'une image 3D
		// au format Atys 3D.
		// Cette méthode charge le volume 3D.
		private unsafe void menuItemOuvrirAtys_Click(object sender, System.EventArgs e)
		{
			// The current view and volume are released before the dialog, so cancelling leaves no
			// volume loaded. This dialog has no filter, and the progress bar is neither shown nor
			// hidden here.
			OpenFileDialog nomFichier=new OpenFileDialog();
			if(fenetreOpenGL!=null) 
			{
				checkX.Checked=false;
				checkY.Checked=false;
				checkZ.Checked=false;
				trackBarX.Value=0;
				trackBarY.Value=0;
				trackBarZ.Value=0;
				radioTrackBall.Checked=false;
				radioFree.Checked=false;
				checkRepere.Checked=false;
				checkBoxCube.Checked=false;
				checkBoxMaillage.Visible=false;
				BoxCommande.Enabled=false;
				pictureBox1.Image=null;

				fenetreOpenGL.ReleaseResources();
				fenetreOpenGL=null;
			}
			if(images3D!=null) 
			{
				images3D.ReleaseResources();
				images3D=null;
			}
			if(nomFichier.ShowDialog(this)==DialogResult.OK)
			{
				images3D=new CImageTroisD();
				images3D.OuvertureAtys(ConvertStringChar(nomFichier.FileName),progressBar1);
				
				// chemin is the folder from GetDirectoryName plus one separator, the same shape
				// Ouvrir produces.
				chemin=System.IO.Path.GetDirectoryName(nomFichier.FileName)+System.IO.Path.DirectorySeparatorChar;
				images3D.setChemin(chemin);
				images3D.AllouerTexture();
				ChoixAffichage=0;
				images3D.preparationTexture(progressBar1,0);
				
				trackBarX.Maximum=images3D.largeur-1;
				trackBarY.Maximum=images3D.hauteur-1;
				trackBarZ.Maximum=images3D.profondeur-1;
				pictureBox1.Image=null;
				indZ=-1;
				indY=-1;
				indX=-1;

				fenetreOpenGL=new COpenGL (this,400,400,10,10,images3D,chemin);
				splitContainer2.Panel1.Controls.Add(fenetreOpenGL);
				fenetreOpenGL.Draw();

				BoxCommande.Enabled=true;
				trackBarX.Enabled=false;
				trackBarY.Enabled=false;
				trackBarZ.Enabled=false;
				radioTrackBall.Checked=true;
				menuItemFermer.Enabled=true;
			}
		}

		// Déplacement du carré de sélection sur l'aperçu de la coupe.
		private void pictureBox1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A move is kept only while the whole square stays inside the box. With a width of 256
			// and a side of 20, X runs from 1 to 235; outside that range the square stays where it
			// was.
			if(e.X+carreLarg<pictureBox1.Width && e.X>0 && e.Y+carreLarg<pictureBox1.Height && e.Y>0 && e.X!=0)
			{
				carreX=e.X;
				carreY=e.Y;
				change=true;
				// Refresh raises pictureBox1_Paint, which uses change to compute the features
				// once.
				pictureBox1.Refresh();
			}
		}

		// Croissance de région à partir du point cliqué sur l'aperçu de la coupe.
		private unsafe void pictureBox1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// No volume (none opened, or closed since the menu armed the click): nothing grows,
			// and the click is spent as the menu activation's one click.
			if(images3D==null)
			{
				pictureBox1.MouseClick-=Bouge;
				return;
			}
			// Preview pixels are scaled to voxels by integer division: a 256-pixel box over a
			// width of 512 maps X 100 to 200. z is the Z slider's value, whatever slice the
			// preview shows.
			int x=e.X*images3D.largeur/pictureBox1.Width;
			int y=e.Y*images3D.hauteur/pictureBox1.Height;
			int z=trackBarZ.Value;
			images3D.CroissanceDeRegion(x,y,z);
			// The view takes the mesh left in images3D.maillage by the region computation.
			fenetreOpenGL.maillage=images3D.maillage;
			checkBoxMaillage.Visible=true;
			checkBoxMaillage.Checked=true;
			// This is set after Checked=true because checkBoxMaillage_CheckedChanged flips
			// bmaillage rather than copying Checked. It keeps the mesh shown whether or not the
			// box changed.
			fenetreOpenGL.bmaillage=true;
			// One click per activation of Extraire région: the handler removes itself.
			pictureBox1.MouseClick-=Bouge;
		}

		// Synthèse de l'image à partir du module et de la phase de sa transformée de Fourier.
		private unsafe void syntheseFourierTransform2()
		{
			Random hasard=new Random();
			CImageTroisD img=images3D;
			int largeur=img.largeur;
			int hauteur=img.hauteur;
			int profondeur=img.profondeur;
			uint taille=(uint)(profondeur*hauteur*largeur);
			// module holds one double per voxel (8 bytes), and the FFTW buffers hold one complex
			// of two doubles (16 bytes). A 64×64×64 volume has 262144 elements, which gives 2 MiB
			// and 4 MiB.
			double* module=(double*)Module1.malloc(taille*8u);
			// Phase storage is made again when no phase is kept (nonPhase == 0) or when the kept
			// one has another element count (nonPhase holds it); a volume of the same count
			// reuses it.
			if(Module1.nonPhase!=(int)taille)
			{
				Module1.free(Module1.tempPhase);
				Module1.tempPhase=(double*)Module1.malloc(taille*8u);
				Module1.nonPhase=0;
			}
			FftwComplex* entree=(FftwComplex*)Module1.fftw_malloc(taille*16u);
			FftwComplex* sortie=(FftwComplex*)Module1.fftw_malloc(taille*16u);
			double* valEntree=(double*)entree;
			double* valSortie=(double*)sortie;
			byte* source=images3D.image;
			// The voxel bytes become real parts with zero imaginary parts, written through a
			// double view of the complex buffer (real at 2i, imaginary at 2i+1).
			for(int i=0;i<(int)taille;i++)
			{
				valEntree[2*i]=source[i];
				valEntree[2*i+1]=0d;
			}
			fftw_plan_s* planDirect=Module1.fftw_plan_dft_3d(largeur,hauteur,profondeur,entree,sortie,Module1.FFTW_FORWARD,Module1.FFTW_ESTIMATE);
			Module1.fftw_execute(planDirect);
			for(int z=0;z<profondeur;z++)
			{
				for(int y=0;y<hauteur;y++)
				{
					for(int x=0;x<largeur;x++)
					{
						// ind is the flat index with x fastest; each coefficient's real and
						// imaginary parts sit at 2·ind and 2·ind+1.
						int ind=(z*hauteur+y)*largeur+x;
						double reel=valSortie[2*ind];
						double imag=valSortie[2*ind+1];
						double norme=Math.Sqrt(imag*imag+reel*reel);
						module[ind]=norme;
						hasard.Next(0,4);
						if(Module1.nonPhase==0)
						{
							// Phase is taken as atan2(imaginary, real), in ]-π, π], so the sign
							// of the imaginary part is kept; it is 0 where |z| is 0.
							Module1.tempPhase[ind]=Math.Atan2(imag,reel);
						}
					}
				}
			}
			// From here on, calls on a volume of this element count skip the phase computation
			// and reuse the stored phase.
			Module1.nonPhase=(int)taille;
			for(int i=0;i<(int)taille;i++)
			{
				// Rebuilds each coefficient from the current magnitude and the phase stored in
				// Module1.tempPhase; once nonPhase is set, a later call on a volume of the same
				// size keeps the first image's phase and only the magnitude comes from it.
				valSortie[2*i]=Math.Cos(Module1.tempPhase[i])*module[i];
				valSortie[2*i+1]=Math.Sin(Module1.tempPhase[i])*module[i];
			}
			Module1.fftw_destroy_plan(planDirect);
			// The inverse transform writes back into entree. FFTW's backward transform is not
			// normalised, so values are scaled by the element count, and the min–max stretch below
			// removes that scale.
			fftw_plan_s* planInverse=Module1.fftw_plan_dft_3d(largeur,hauteur,profondeur,sortie,entree,Module1.FFTW_BACKWARD,Module1.FFTW_ESTIMATE);
			Module1.fftw_execute(planInverse);
			// max starts at 0 and min at 1e+38, so max is never below 0.
			double max=0d;
			double min=1e+38;
			// Min and max are taken from the real parts of all the elements; the pointer moves at
			// each element.
			double* courant=valEntree;
			for(int x=0;x<largeur;x++)
			{
				for(int y=0;y<hauteur;y++)
				{
					for(int z=0;z<profondeur;z++)
					{
						if(*courant>max)
						{
							max=*courant;
						}
						if(*courant<min)
						{
							min=*courant;
						}
						courant+=2;
					}
				}
			}
			double ecart=max-min;
			// The result goes to imageOriginal, not to image.
			sbyte* destination=(sbyte*)images3D.imageOriginal;
			for(int i=0;i<(int)taille;i++)
			{
				// Real parts are stretched to 0–255: with min -10 and max 90, a value of 40 gives
				// 127.5, stored as 127. The clamps catch rounding past either end.
				double valeur=(valEntree[2*i]-min)/ecart*255d;
				if(valeur>255d)
				{
					valeur=255d;
				}
				else if(valeur<0d)
				{
					valeur=0d;
				}
				// (sbyte)(uint) keeps the byte's bits, so 200 is stored with the same bit pattern
				// as byte 200.
				destination[i]=(sbyte)(uint)valeur;
			}
			// Plans are destroyed before the buffers they use are freed. tempPhase is not freed,
			// because later calls use it.
			Module1.fftw_destroy_plan(planInverse);
			Module1.fftw_free(entree);
			Module1.fftw_free(sortie);
			Module1.free(module);
		}

		// Calcul de la phase de la transformée de Fourier de l'image.
		private unsafe void synthesePhaseFourierTransform()
		{
			// Module1.nonPhase is left unchanged. A later syntheseFourierTransform2 reuses this
			// phase only when nonPhase already equals this volume's element count; otherwise it
			// frees the phase and computes its own.
			CImageTroisD img=images3D;
			int largeur=img.largeur;
			int hauteur=img.hauteur;
			int profondeur=img.profondeur;
			uint taille=(uint)(profondeur*hauteur*largeur);
			double* module=(double*)Module1.malloc(taille*8u);
			// Phase buffer is allocated on every call, in place of the previous one, and assigned
			// to the shared Module1.tempPhase; only the phase is kept, and the magnitude buffer is
			// freed at the end.
			Module1.free(Module1.tempPhase);
			Module1.tempPhase=(double*)Module1.malloc(taille*8u);
			FftwComplex* entree=(FftwComplex*)Module1.fftw_malloc(taille*16u);
			FftwComplex* sortie=(FftwComplex*)Module1.fftw_malloc(taille*16u);
			double* valEntree=(double*)entree;
			double* valSortie=(double*)sortie;
			byte* source=images3D.image;
			for(int i=0;i<(int)taille;i++)
			{
				valEntree[2*i]=source[i];
				valEntree[2*i+1]=0d;
			}
			fftw_plan_s* plan=Module1.fftw_plan_dft_3d(largeur,hauteur,profondeur,entree,sortie,Module1.FFTW_FORWARD,Module1.FFTW_ESTIMATE);
			Module1.fftw_execute(plan);
			for(int z=0;z<profondeur;z++)
			{
				for(int y=0;y<hauteur;y++)
				{
					for(int x=0;x<largeur;x++)
					{
						int ind=(z*hauteur+y)*largeur+x;
						double reel=valSortie[2*ind];
						double imag=valSortie[2*ind+1];
						double norme=Math.Sqrt(imag*imag+reel*reel);
						module[ind]=norme;
						// Phase taken as atan2(imaginary, real), in ]-π, π], as the synthesis
						// takes it; it is 0 where |z| is 0.
						Module1.tempPhase[ind]=Math.Atan2(imag,reel);
					}
				}
			}
			Module1.fftw_destroy_plan(plan);
			Module1.fftw_free(entree);
			Module1.fftw_free(sortie);
			Module1.free(module);
		}

		// Active ou arrête la visualisation des caractéristiques de Haralick sous le carré de sélection.
		private void Haralick_visuel_Click(object sender, System.EventArgs e)
		{
			// The check button starts the display with a 20-pixel square whose top-left corner is
			// at the box centre, and hooks painting and mouse moves. The stop button removes both.
			// Any other sender, or check with no volume, does nothing.
			if(images3D!=null && sender.Equals(check))
			{
				carreX=pictureBox1.Width/2;
				carreY=pictureBox1.Height/2;
				carreLarg=20;
				pictureBox1.Paint+=new PaintEventHandler(pictureBox1_Paint);
				Bouge=new MouseEventHandler(pictureBox1_MouseMove);
				pictureBox1.MouseMove+=Bouge;
			}
			else if(sender.Equals(stop))
			{
				pictureBox1.Paint-=new PaintEventHandler(pictureBox1_Paint);
				// Removes whatever delegate Bouge holds at this moment.
				pictureBox1.MouseMove-=Bouge;
			}
		}

		// Dessine le carré de sélection et affiche les caractéristiques de Haralick de la zone.
		private unsafe void pictureBox1_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			Pen crayon=new Pen(Color.DarkOrange,1f);
			if(change)
			{
				// The square is drawn only on the paint that follows an accepted move, in preview
				// pixels. The corner is then rewritten in voxel coordinates and stays that way
				// until the next move.
				e.Graphics.DrawRectangle(crayon,carreX,carreY,carreLarg,carreLarg);
				carreX=carreX*images3D.largeur/pictureBox1.Width;
				carreY=carreY*images3D.hauteur/pictureBox1.Height;
				// Uses the Z slider's slice and passes carreLarg for all three sizes; 1 and 16 are
				// passed as they stand.
				images3D.CalculeFeatureHaralick(carreX,carreY,trackBarZ.Value,carreLarg,carreLarg,carreLarg,1,16);
				// Results are read as floats from caracterisation and mapped to the text boxes as
				// written here; slots 1 and 13 are not shown.
				float* carac=(float*)images3D.caracterisation;
				average.Text=Convert.ToString(carac[10]);
				variance.Text=Convert.ToString(carac[12]);
				maxp.Text=Convert.ToString(carac[14]);
				angularSecondMoment.Text=Convert.ToString(carac[9]);
				textureContraste.Text=Convert.ToString(carac[6]);
				correlation.Text=Convert.ToString(carac[8]);
				entropie.Text=Convert.ToString(carac[7]);
				homogeneite.Text=Convert.ToString(carac[11]);
				contraste.Text=Convert.ToString(carac[5]);
				sumAvg.Text=Convert.ToString((double)carac[4]);
				sumEntropie.Text=Convert.ToString((double)carac[3]);
				diffEntropie.Text=Convert.ToString((double)carac[2]);
				correlationMeasure.Text=Convert.ToString(carac[0]);
				average.Refresh();
				variance.Refresh();
				maxp.Refresh();
				angularSecondMoment.Refresh();
				textureContraste.Refresh();
				correlation.Refresh();
				entropie.Refresh();
				homogeneite.Refresh();
				contraste.Refresh();
				sumAvg.Refresh();
				sumEntropie.Refresh();
				diffEntropie.Refresh();
				correlationMeasure.Refresh();
				change=false;
			}
			crayon.Dispose();
		}

		private void menuItem_Hough_Click(object sender, System.EventArgs e)
		{
			images3D.CalculeHough();
		}

		private unsafe void timer1_Tick(object sender, System.EventArgs e)
		{
			// Each tick passes the volume's indColor to the cube window and repaints, so fogl must
			// stay set for as long as timer1 runs.
			fogl.getColorRose(images3D.indColor);
			fogl.RefreshComposanteConnexeFeatures();
			splitContainer1.Refresh();
			this.Refresh();
		}

		private void trackBarCube_Scroll(object sender, System.EventArgs e)
		{
			textBoxSizeCube.Text=Convert.ToString(trackBarCube.Value);
			fenetreOpenGL.setSizeCube(trackBarCube.Value);
			// MakeCurrent after the size change leaves the view's GL context current.
			fenetreOpenGL.MakeCurrent();
		}

		private void checkBoxCube_CheckedChanged(object sender, System.EventArgs e)
		{
			// Any change of the box ends cube mode, and the timer stops before fogl is released
			// because each tick uses fogl. Unchecking inside the handler raises it once more when
			// the box was checked; that second run changes nothing.
			timer1.Stop();
			fenetreOpenGL.setCube(false);
			trackBarCube.Visible=false;
			textBoxSizeCube.Visible=false;
			checkBoxCube.Visible=false;
			checkBoxCube.Checked=false;
			if(fogl!=null)
			{
				fogl.ReleaseResources();
			}
			fogl=null;
		}

		//Traitement----------------------------------------------------------------

		private void menuItemMoveIntensity_Click(object sender, System.EventArgs e)
		{
			// Next(5,20) returns 5 to 19, so the factor lies between 0.5 and 1.9 in steps of 0.1.
			float facteur=new Random().Next(5,20)/10f;
			images3D.MoveIntensity(facteur);
		}

		private unsafe void menuItem_kmeans_Click(object sender, System.EventArgs e)
		{
			int seuilGlobal=0;
			bool sansBinarisation=false;
			if(images3D!=null)
			{
				// The config flag is raised before the parameter dialog opens and lowered on every
				// way out, whether the dialog is cancelled or the classification runs.
				images3D.binarisationWithConfig=true;
			}
			// Reset before the dialog so that Choix_non_Rebinarisation_Click toggles from false;
			// it is reset again at the end.
			notrebinarisation=false;
			if(images3D!=null && ChoixParametreCaracteristqueForm1())
			{
				if(!notrebinarisation)
				{
					// The binarisation type comes from the configuration read here: 1 uses a
					// global threshold, 0 uses Niblack, 2 asks the user, and any other value
					// classifies without binarisation.
					images3D.LireConfig();
					int typeBinarisation=images3D.ParamTypeBinarisation;
					if(typeBinarisation==1)
					{
						seuilGlobal=images3D.ParamBinarisationGlobale;
						// (byte) keeps the low 8 bits, so a configured 300 becomes 44.
						images3D.Binarisation((byte)seuilGlobal);
					}
					else if(typeBinarisation==0)
					{
						images3D.BinarisationNiblack(images3D.ParamDimNiblack,(float)images3D.ParamK);
					}
					else if(typeBinarisation==2)
					{
						choixBinarisation();
					}
					else
					{
						sansBinarisation=true;
					}
				}
				// When the checkbox skipped binarisation, sansBinarisation stays false and
				// seuilGlobal stays 0. After type 2, seuilGlobal also stays 0.
				images3D.CalculePixelFeatureMultiresolution(CaracteristiqueChoose,sansBinarisation,seuilGlobal,nbClassKmeans,nbIterationKmeans);
				images3D.binarisationWithConfig=false;
			}
			if(images3D!=null)
			{
				images3D.binarisationWithConfig=false;
			}
			notrebinarisation=false;
		}

		private void menuItemBinarisation_Click(object sender, System.EventArgs e)
		{
			if(images3D!=null)
			{
				images3D.LireConfig();
				int typeBinarisation=images3D.ParamTypeBinarisation;
				if(typeBinarisation==1)
				{
					images3D.Binarisation((byte)images3D.ParamBinarisationGlobale);
				}
				else if(typeBinarisation==0)
				{
					images3D.BinarisationNiblack(images3D.ParamDimNiblack,(float)images3D.ParamK);
				}
				else
				{
					// Unlike the classification path, every type other than 0 and 1 opens the
					// choice dialog here.
					choixBinarisation();
				}
			}
		}

		private void choixBinarisation()
		{
			// Each button's Click runs its method before its DialogResult closes the dialog:
			// globale opens the threshold dialog and niBlack calls niblackForm. Escape triggers
			// niBlack through CancelButton; closing the window runs neither.
			System.Windows.Forms.Form myForm = new System.Windows.Forms.Form();
			System.Windows.Forms.Button globaleButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Button niBlackButton = new System.Windows.Forms.Button();

			globaleButton.Location = new System.Drawing.Point(140, 20);
			globaleButton.Name = "binarisation";
			globaleButton.Size = new System.Drawing.Size(75, 25);
			globaleButton.TabIndex = 24;
			globaleButton.Text = "globale";
			globaleButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			globaleButton.Click += new System.EventHandler(this.BinarisationGlobalClick);

			niBlackButton.Location = new System.Drawing.Point(30, 20);
			niBlackButton.Name = "niBlack";
			niBlackButton.Size = new System.Drawing.Size(75, 25);
			niBlackButton.TabIndex = 25;
			niBlackButton.Text = "niBlack";
			niBlackButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			niBlackButton.Click += new System.EventHandler(this.BinarisationNiBlackClick);

			myForm.CancelButton = niBlackButton;
			myForm.AcceptButton = globaleButton;
			myForm.StartPosition = FormStartPosition.CenterScreen;
			myForm.Controls.Add(globaleButton);
			myForm.Controls.Add(niBlackButton);
			myForm.Name = "BinarisationChoix";
			myForm.Text = "Choix de binarisation";
			myForm.Size = new System.Drawing.Size(250, 100);
			myForm.ShowDialog();
			myForm.Dispose();
		}

		private int BinarisationForm()
		{
			// Returns the slider value (0 to 255) on Ok, and -1 on Exit or when the window is
			// closed.
			int seuilvalue = -1;
			System.Windows.Forms.Form myForm = new System.Windows.Forms.Form();

			// pictureBoxBin and seuil are fields, created again on each call, because
			// trackBarSeuil_Scroll writes to them while the dialog is open.
			pictureBoxBin = new System.Windows.Forms.PictureBox();
			seuil = new System.Windows.Forms.TextBox();
			System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
			System.Windows.Forms.TrackBar trackBarSeuil = new System.Windows.Forms.TrackBar();
			System.Windows.Forms.Label label = new System.Windows.Forms.Label();
			

			this.seuil.AutoSize = true;
			this.seuil.Location = new System.Drawing.Point(140, 200);
			this.seuil.Name = "seuil";
			this.seuil.TabIndex = 3;
			this.seuil.Size = new System.Drawing.Size(60,20);

			this.pictureBoxBin.Location = new System.Drawing.Point(50, 20);
			this.pictureBoxBin.Name = "pictureBoxBin";
			this.pictureBoxBin.Size = new System.Drawing.Size(150,150);
			this.pictureBoxBin.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBoxBin.TabIndex = 2;
            // The main preview is cleared while this dialog is in use.
            pictureBox1.Image = null;

            trackBarSeuil.Location = new System.Drawing.Point(10, 250);
            trackBarSeuil.Name = "trackBarSeuil";
            trackBarSeuil.Size = new System.Drawing.Size(230, 45);
            trackBarSeuil.TabIndex = 13;
            trackBarSeuil.Maximum=255;
			trackBarSeuil.Scroll += new System.EventHandler(this.trackBarSeuil_Scroll);

			label.AutoSize = true;
            label.Location = new System.Drawing.Point(20, 200);
            label.Name = "seuilLabel";
            label.TabIndex = 1;
            label.Text = "Seuil de Binarisation";

			okButton.Location = new System.Drawing.Point(140, 320);
            okButton.Name = "ok";
            okButton.Size = new System.Drawing.Size(75, 25);
            okButton.TabIndex = 24;
            okButton.Text = "Ok";
            okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
						
			cancelButton.Location = new System.Drawing.Point(40, 320);
            cancelButton.Name = "exit";
            cancelButton.Size = new System.Drawing.Size(75, 25);
            cancelButton.TabIndex = 25;
            cancelButton.Text = "Exit";
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;

			myForm.CancelButton = cancelButton;
            myForm.AcceptButton = okButton;
			myForm.StartPosition = FormStartPosition.CenterScreen;
            myForm.Controls.Add(label);
            myForm.Controls.Add(seuil);
            myForm.Controls.Add(pictureBoxBin);
            myForm.Controls.Add(trackBarSeuil);
			myForm.Controls.Add(okButton);
			myForm.Controls.Add(cancelButton);
			myForm.Name = "FormBinarisation";
            myForm.Text = "Binarisation";
            myForm.Size = new System.Drawing.Size(250, 400);
            myForm.ShowDialog();

            if (myForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                seuilvalue = trackBarSeuil.Value;
            }
			myForm.Dispose();
			return seuilvalue;
		}

		private void BinarisationGlobalClick(Object sender, EventArgs e)
        {
			int seuil=BinarisationForm();
			// A negative value means Exit and leaves the volume alone; 0 to 255 fits the byte
			// cast.
			if(seuil>=0)
			{
				images3D.Binarisation((byte)seuil);
			}
		}

		private void BinarisationNiBlackClick(Object sender, EventArgs e)
		{
			niblackForm();
		}

		private void trackBarSeuil_Scroll(object sender, System.EventArgs e)
        {
            TrackBar tmp = (TrackBar)sender;
            // The preview is a 2D binarisation of the slice picked by the Z slider, at this
            // slider's threshold.
            pictureBoxBin.Image = images3D.Binarisation2D(tmp.Value,trackBarZ.Value);
            seuil.Text = Convert.ToString(tmp.Value);
        }

		private unsafe void menuItemBinaireVisu_Click(object sender, System.EventArgs e)
		{
			if(images3D!=null && images3D.imageNiBlack!=null)
            {
                // Switches only when another mode is current and the Niblack result exists.
                if(ChoixAffichage!=1)
                {
                    ChoixAffichage=1;
                    images3D.preparationTexture(progressBar1,1);
                }
			}
		}

		private void menuItemNormaleVisu_Click(object sender, System.EventArgs e)
		{
			if(images3D!=null)
            {
				// Mode 0 is rebuilt only when another mode is current.
				if(ChoixAffichage!=0)
                {
					ChoixAffichage=0;
					images3D.preparationTexture(progressBar1,0);
				}
			}
		}

		private unsafe void menuItemFFTVisu_Click(object sender, System.EventArgs e)
		{
			if(images3D!=null)
            {
                if(ChoixAffichage!=3)
                {
                    // Needs a prior FFT; without one, the current mode stays.
                    if(images3D.imageFFT!=null)
                    {
					    ChoixAffichage=3;
                        images3D.preparationTexture(progressBar1,3);
                    }
				}
			}
		}

		private unsafe void menuItemFFTPhaseVisu_Click(object sender, System.EventArgs e)
		{
			// No ChoixAffichage test is made here, so mode 5 is rebuilt on every call, even when
			// already shown.
			if(images3D!=null)
            {
                if(images3D.imagePhase!=null)
                {
                    ChoixAffichage=5;
                    images3D.preparationTexture(progressBar1,5);
                }
			}
		}

		private void menuItemSynthese_Click(object sender, System.EventArgs e)
		{
			// The synthesis writes imageOriginal, the FFT is recomputed, then the FFT view is
			// requested. If the FFT view is already current, menuItemFFTVisu_Click leaves the
			// textures as they are.
			syntheseFourierTransform2();
			images3D.FastFourierTransform();
			menuItemFFTVisu_Click(sender,e);
		}

		private unsafe void menuItemAutocorrelationVisu_Click(object sender, System.EventArgs e)
		{
			if(images3D!=null)
            {
                if(ChoixAffichage!=2)
                {
                    // Needs a prior autocorrelation; without one, the current mode stays.
                    if(images3D.imageAutocorrelation!=null)
                    {
                        ChoixAffichage=2;
                        images3D.preparationTexture(progressBar1,2);
                    }
                }
			}
		}

		private void menuItemAutocorrelation_Click(object sender, System.EventArgs e)
		{
			if(images3D!=null)
            {
                images3D.Autocorrelation();
            }
		}

		private void menuItemFFT_Click(object sender, System.EventArgs e)
		{
			if(images3D!=null)
            {
				images3D.FastFourierTransform();
            }
		}

		private unsafe void menuItemImageSegmente_Click(object sender, System.EventArgs e)
		{
			if(images3D!=null)
            {
                if(ChoixAffichage!=4)
                {
                    // Needs a segmented image; without one, the current mode stays.
                    if(images3D.imageSegmente!=null)
                    {
					    ChoixAffichage=4;
                        images3D.preparationTexture(progressBar1,4);
                    }
                }
			}
		}

		//---------------------------------------------------------------------

		#region Classification

		//nouvelle classification----------------------------------------------------
		
		private void Choix_Caracteristique_Click(object sender, System.EventArgs e)
		{
				// Maps each checkbox to its flag slot in CaracteristiqueChoose: 0 to 10, and 12
				// for the wavelet box. Any other sender toggles slot 11.
				if(sender.Equals(Moyenne))
				{
					SwitchChoice(0);
				}
				else if(sender.Equals(Variance))
				{
					SwitchChoice(1);
				}
				else if(sender.Equals(Contraste))
				{
					SwitchChoice(2);
				}
				else if(sender.Equals(Correlation))
				{
					SwitchChoice(3);
				}
				else if(sender.Equals(Entropie))
				{
					SwitchChoice(4);
				}
				else if(sender.Equals(Homogeneite))
				{
					SwitchChoice(5);
				}
				else if(sender.Equals(Uniformite))
				{
					SwitchChoice(6);
				}
				else if(sender.Equals(Quantite))
				{
					SwitchChoice(7);
				}
				else if(sender.Equals(CompaciteMoyenne))
				{
					SwitchChoice(8);
				}
				else if(sender.Equals(CompaciteVariance))
				{
					SwitchChoice(9);
				}
				else if(sender.Equals(VolumeMoyen))
				{
					SwitchChoice(10);
				}
				else if(sender.Equals(checkBoxWavelet))
				{
					SwitchChoice(12);
				}
				else
				{
					SwitchChoice(11);
				}
		}

		private void Choix_Caracteristique_Click1(object sender, System.EventArgs e)
		{

			// A second mapping for the same boxes: Quantite 0, VolumeMoyen 1, CompaciteMoyenne 2,
			// CompaciteVariance 3, wavelet 4, Contraste 5, any other sender 6. A box toggles a
			// different slot depending on which of the two handlers it is wired to.
			if(sender.Equals(Contraste))
			{
				SwitchChoice(5);
			}
			else if(sender.Equals(Quantite))
			{
				SwitchChoice(0);
			}
			else if(sender.Equals(CompaciteMoyenne))
			{
				SwitchChoice(2);
			}
			else if(sender.Equals(CompaciteVariance))
			{
				SwitchChoice(3);
			}
			else if(sender.Equals(VolumeMoyen))
			{
				SwitchChoice(1);
			}
			else if(sender.Equals(checkBoxWavelet))
			{
				SwitchChoice(4);
			}
			
			else
			{
				SwitchChoice(6);
			}
		}

		private void Choix_Quantification_Click(object sender, System.EventArgs e)
		{
			// Slider values 1 to 4 give 8, 16, 32 and 64 levels (2 to the power value+2). Any
			// other value leaves quantification and its text unchanged.
			switch (trackBarQuantification.Value-1)
			{
				case 0 :
					quantification = 8;
					textBoxQuantification.Text = Convert.ToString(8);
					break;

				case 1:
					quantification = 16;
					textBoxQuantification.Text = Convert.ToString(16);
					break;

				case 2:
					quantification =32;
					textBoxQuantification.Text = Convert.ToString(32);
					break;

                case 3:
                    quantification = 64;
                    textBoxQuantification.Text = Convert.ToString(64);
                    break;
			}
		}

		private void Choix_Region_Click(object sender, System.EventArgs e)
		{
			if(sender.Equals(trackBarTailleRegion))
			{
				// Window sizes are odd: value 0 gives 3, 1 gives 5, 5 gives 13.
				int tmp=(trackBarTailleRegion.Value*2)+3;
				Ordre2Size=tmp; 
				textBoxTailleRegion.Text = Convert.ToString(tmp);
			}
			else if(sender.Equals(trackBarTailleRegion1))
			{
				int tmp= (trackBarTailleRegion1.Value*2)+3;
				ComposanteConnexeSize= tmp;
				textBoxTailleRegion1.Text = Convert.ToString(tmp);
			}
			else
			{
				// The rose size is 2×value+8 and even: 0 gives 8, 3 gives 14. Any sender other
				// than the first two sliders lands here.
				int tmp=(trackBarTailleRegion2.Value*2)+8;
				RoseSize = tmp; 
				textBoxTailleRegion2.Text = Convert.ToString(tmp);
			}
		}

		private void Choix_Class_Click(object sender, System.EventArgs e)
        {
            nbClassKmeans=trackBarNbClass.Value;
            textBoxNbClass.Text = Convert.ToString(nbClassKmeans);
		}

        private void numericUpDownNbIteration_ValueChanged(object sender, EventArgs e)
        {
            nbIterationKmeans = Convert.ToInt32(numericUpDownNbIteration.Value);
        }

		private unsafe void SwitchChoice(int i)
		{
			// Flags are read and written as bytes: any value other than 1, zero or not, becomes 1,
			// and 1 becomes 0. i is not range-checked; callers pass 0 to 12.
			if(*((byte*)CaracteristiqueChoose+i)!=1)
			{
                *((byte*)CaracteristiqueChoose+i)=1;
			}
			else
			{
                *((byte*)CaracteristiqueChoose+i)=0;
			}
		}

		private void Choix_Binarisation_configuration_Click(object sender, System.EventArgs e)
		{
			// Toggles the flag that menuItem_kmeans_Click sets true before its dialog and false
			// after; it needs a loaded volume.
			if(images3D.binarisationWithConfig)
			{
				images3D.binarisationWithConfig=false;
			}
			else
			{
				images3D.binarisationWithConfig=true;
			}
		}

		private void Choix_non_Rebinarisation_Click(object sender, System.EventArgs e)
		{
			if(notrebinarisation==false)
			{
				notrebinarisation=true;
			}
			else
			{
				notrebinarisation=false;
			}
		}

		//---------------------------------------------------------------------
		#endregion Classification


		private void menuItemExtraireRegion_Click(object sender, System.EventArgs e)
		{
            // Arms a single region extraction: the next click on the preview runs
            // pictureBox1_MouseClick, which removes itself. Bouge is shared with
            // Haralick_visuel_Click, whose stop removes whatever Bouge holds, so this assignment
            // replaces the delegate stored there.
            Bouge = new MouseEventHandler(pictureBox1_MouseClick);
            pictureBox1.MouseClick += Bouge;
		}

		private void menuItem_veriteTerrain_Click(object sender, System.EventArgs e)
		{
		
			OpenFileDialog nomFichier=new OpenFileDialog();
			
			if(nomFichier.ShowDialog(this)==DialogResult.OK)
			{
				XmlDocument reader=new XmlDocument();
				// With XmlResolver null, Load resolves no external DTD or entities. A file that is
				// not well-formed XML makes Load throw, and nothing here catches it.
				reader.XmlResolver=null;
				
				reader.Load(nomFichier.FileName);
				genererVeriteTerrain(reader);
			}
		}


		//fin de la gestion du menu---------------------------------------------

		private void checkBoxMaillage_CheckedChanged(object sender, EventArgs e)
        {
            // Flips bmaillage instead of copying Checked, so the box and the view stay in step
            // only while every change goes through here; pictureBox1_MouseClick sets bmaillage
            // again after checking the box.
            if(fenetreOpenGL.bmaillage)
            {
                fenetreOpenGL.bmaillage=false;
            }
            else
            {
                fenetreOpenGL.bmaillage=true;
            }
        }

        private void splitContainer1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if(fenetreOpenGL!=null)
            {
                // A splitter move changes the panels, so the GL scene is reset to the view's
                // current size and redrawn. Before a volume is opened, nothing happens.
                fenetreOpenGL.ReSizeGLScene(fenetreOpenGL.Size.Width, fenetreOpenGL.Size.Height);
                fenetreOpenGL.Draw();
            }
        }

        private void splitContainer2_SplitterMoved(object sender, SplitterEventArgs e)
        {
            if(fenetreOpenGL!=null)
            {
                // Same handling as splitContainer1_SplitterMoved, for the horizontal splitter.
                fenetreOpenGL.ReSizeGLScene(fenetreOpenGL.Size.Width, fenetreOpenGL.Size.Height);
                fenetreOpenGL.Draw();
            }
        }



		#endregion Methodes Aggregates



	}//fin de la class Form1
	

}//fin du namespace

/*
 * Sets up the main window and builds its parameter windows in code. The constructor disables the
 * commands until something is open and appends menu entries wired to their handlers. Two helpers,
 * Placer and Dialogue, lay out controls and make OK/Cancel dialogs for the Niblack, classification
 * and Haralick windows. The cube mode and the ground truth both work on the shared images3D volume
 * and views. The ground truth writes straight into images3D.imageSegmente through the zeroing
 * Module1.malloc.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace DImagerie
{
	/// <summary>
	/// Form1 : constructeur, point d'entrée et fenêtres de paramètres.
	/// </summary>
	public partial class Form1
	{
		public Form1()
		{
			InitializeComponent();
			// Rien n'est ouvert : commandes hors service, barre de chargement cachée.
			BoxCommande.Enabled=false;
			progressBar1.Visible=false;
			labelChargement.Visible=false;

			// These entries are appended after the ones InitializeComponent created, so they show
			// at the end of each menu in the order of these calls.
			menuItemFichier.MenuItems.Add("Ouvrir Atys", new System.EventHandler(this.menuItemOuvrirAtys_Click));
			menuItemFichier.MenuItems.Add("Vérité terrain", new System.EventHandler(this.menuItem_veriteTerrain_Click));
			menuItemTraitement.MenuItems.Add("FFT", new System.EventHandler(this.menuItemFFT_Click));
			menuItemTraitement.MenuItems.Add("Autocorrélation", new System.EventHandler(this.menuItemAutocorrelation_Click));
			menuItemTraitement.MenuItems.Add("Synthèse", new System.EventHandler(this.menuItemSynthese_Click));
			menuItemTraitement.MenuItems.Add("Intensité", new System.EventHandler(this.menuItemMoveIntensity_Click));
			menuItemTraitement.MenuItems.Add("Hough", new System.EventHandler(this.menuItem_Hough_Click));
			menuItemTraitement.MenuItems.Add("Binarisation", new System.EventHandler(this.menuItemBinarisation_Click));
			menuItemTraitement.MenuItems.Add("Haralick", new System.EventHandler(this.menuItemHaralick_Click));
			menuItemTraitement.MenuItems.Add("Cube", new System.EventHandler(this.menuItemCube_Click));
			menuItemTraitement.MenuItems.Add("Classification", new System.EventHandler(this.menuItem_kmeans_Click));
			menuItemVisualisation.MenuItems.Add("Image Binaire", new System.EventHandler(this.menuItemBinaireVisu_Click));
			menuItemVisualisation.MenuItems.Add("FFT", new System.EventHandler(this.menuItemFFTVisu_Click));
			menuItemVisualisation.MenuItems.Add("Phase FFT", new System.EventHandler(this.menuItemFFTPhaseVisu_Click));
			menuItemVisualisation.MenuItems.Add("Autocorrélation", new System.EventHandler(this.menuItemAutocorrelationVisu_Click));
			// The cube track bar gets its Scroll handler only here, once, so entering cube mode
			// again does not stack handlers.
			trackBarCube.Scroll += new System.EventHandler(this.trackBarCube_Scroll);
		}

		/// <summary>
		/// Point d'entrée principal de l'application.
		/// </summary>
		[STAThread]
		static void Main()
		{
			// Application.Run blocks until the form closes, and Windows Forms needs the STAThread
			// apartment set on Main.
			Application.Run(new Form1());
		}

		// Copie native, terminée par un zéro, du nom de fichier.
		private unsafe sbyte* ConvertStringChar(string texte)
		{
			// The block is one byte longer than the UTF-8 text, and that byte is never written:
			// Module1.malloc zeroes every block, which supplies the terminator. Example: "a.raw"
			// gives 5 bytes in a 6-byte block.
			byte[] octets=System.Text.Encoding.UTF8.GetBytes(texte);
			sbyte* copie=(sbyte*)Module1.malloc((uint)octets.Length+1);
			System.Runtime.InteropServices.Marshal.Copy(octets,0,(IntPtr)copie,octets.Length);
			return copie;
		}

		// Place un contrôle dans son parent.
		private static T Placer<T>(T controle, Control parent, int x, int y, int largeur, int hauteur, string texte) where T : Control
		{
			controle.Location=new Point(x,y);
			controle.Size=new Size(largeur,hauteur);
			// A null text keeps the control's default text, which lets NumericUpDown and TrackBar
			// be placed without one.
			if(texte!=null)
			{
				controle.Text=texte;
			}
			parent.Controls.Add(controle);
			// Returning the control typed as T lets callers chain a subscription, as in
			// Placer(...).Click+=choix.
			return controle;
		}

		// Fenêtre à deux boutons OK / Annuler.
		private static Form Dialogue(string titre, int largeur, int hauteur)
		{
			Form dialogue=new Form();
			dialogue.Text=titre;
			dialogue.ClientSize=new Size(largeur,hauteur);
			dialogue.StartPosition=FormStartPosition.CenterScreen;
			// Both buttons sit at the bottom right, 75 wide with 10-pixel gaps. For a width of
			// 260, OK starts at 90 and Annuler spans 175 to 250.
			Button ok=Placer(new Button(),dialogue,largeur-170,hauteur-35,75,25,"Ok");
			// The DialogResult on each button closes a modal dialog with that result. AcceptButton
			// and CancelButton map Enter and Escape to them.
			ok.DialogResult=DialogResult.OK;
			Button annuler=Placer(new Button(),dialogue,largeur-85,hauteur-35,75,25,"Annuler");
			annuler.DialogResult=DialogResult.Cancel;
			dialogue.AcceptButton=ok;
			dialogue.CancelButton=annuler;
			return dialogue;
		}

		// Demande la taille de la boîte et le coefficient k de Niblack, puis binarise.
		private void niblackForm()
		{
			Form dialogue=Dialogue("Binarisation de Niblack",260,120);
			Placer(new Label(),dialogue,10,12,130,20,"Taille de la boîte");
			NumericUpDown taille=Placer(new NumericUpDown(),dialogue,150,10,90,20,null);
			taille.Minimum=3;
			taille.Maximum=31;
			// The stored box size is reused when it is at least 3; otherwise the box starts at 5.
			taille.Value=images3D.ParamDimNiblack>=3 ? images3D.ParamDimNiblack : 5;
			Placer(new Label(),dialogue,10,42,130,20,"Coefficient k");
			// Une boîte à décimales : une saisie vide ou fausse garde la valeur précédente.
			NumericUpDown k=Placer(new NumericUpDown(),dialogue,150,40,90,20,null);
			k.DecimalPlaces=2;
			k.Increment=0.05m;
			k.Minimum=-10;
			k.Maximum=10;
			// The stored k is clamped into [-10, 10] before being assigned, since a value outside
			// the range is refused by NumericUpDown. Example: a ParamK of 12.5 shows as 10.
			k.Value=Math.Max(k.Minimum,Math.Min(k.Maximum,(decimal)images3D.ParamK));
			if(dialogue.ShowDialog()==DialogResult.OK)
			{
				// The binarisation runs only on OK, with the decimal k converted to float. Cancel
				// or closing the window leaves images3D untouched.
				images3D.BinarisationNiblack((int)taille.Value,(float)k.Value);
			}
			// A form shown with ShowDialog is not disposed when it closes, so it is disposed here
			// once its values have been read.
			dialogue.Dispose();
		}

		// Ouvre la fenêtre des caractéristiques de Haralick du carré de sélection.
		private void menuItemHaralick_Click(object sender, System.EventArgs e)
		{
			// Only one Haralick window exists at a time: an open one is brought to the front
			// instead of being rebuilt.
			if(param!=null && !param.IsDisposed)
			{
				param.Activate();
				return;
			}
			param=new Form();
			param.Text="Caractéristiques de Haralick";
			param.ClientSize=new Size(330,400);
			string[] noms={"Moyenne","Variance","Probabilité max","Second moment angulaire","Contraste de texture","Corrélation","Entropie","Homogénéité","Contraste","Moyenne des sommes","Entropie des sommes","Entropie des différences","Mesure de corrélation"};
			Label[] etiquettes=new Label[13];
			TextBox[] valeurs=new TextBox[13];
			// Row i sits at y = 10 + 27·i, so the thirteenth row is at 334, above the buttons at
			// 365.
			for(int i=0;i<13;i++)
			{
				etiquettes[i]=Placer(new Label(),param,10,10+27*i,170,20,noms[i]);
				valeurs[i]=Placer(new TextBox(),param,190,8+27*i,130,20,null);
				valeurs[i].ReadOnly=true;
			}
			// The fields label1…label13 and average…correlationMeasure point at these controls in
			// the order of noms. Whatever writes the Haralick values goes through these fields.
			label1=etiquettes[0]; label2=etiquettes[1]; label3=etiquettes[2]; label4=etiquettes[3]; label5=etiquettes[4];
			label6=etiquettes[5]; label7=etiquettes[6]; label8=etiquettes[7]; label9=etiquettes[8]; label10=etiquettes[9];
			label11=etiquettes[10]; label12=etiquettes[11]; label13=etiquettes[12];
			average=valeurs[0]; variance=valeurs[1]; maxp=valeurs[2]; angularSecondMoment=valeurs[3]; textureContraste=valeurs[4];
			correlation=valeurs[5]; entropie=valeurs[6]; homogeneite=valeurs[7]; contraste=valeurs[8]; sumAvg=valeurs[9];
			sumEntropie=valeurs[10]; diffEntropie=valeurs[11]; correlationMeasure=valeurs[12];
			check=Placer(new Button(),param,150,365,80,25,"Démarrer");
			stop=Placer(new Button(),param,240,365,80,25,"Arrêter");
			// Both buttons go to the same handler, which receives the clicked button as sender.
			check.Click+=new System.EventHandler(this.Haralick_visuel_Click);
			stop.Click+=new System.EventHandler(this.Haralick_visuel_Click);
			// The window is modeless and owned by the main form, so the main form stays usable.
			param.Show(this);
		}

		// Mode cube : montre ses commandes, coche « Cube », le montre dans la vue 3D, ouvre la
		// fenêtre de sa rose et de ses valeurs et lance leur rafraîchissement.
		private void menuItemCube_Click(object sender, System.EventArgs e)
		{
			// Nothing happens without a 3-D view, or while a cube window already exists in fogl.
			if(fenetreOpenGL==null || fogl!=null)
			{
				return;
			}
			trackBarCube.Minimum=4;
			trackBarCube.Maximum=128;
			trackBarCube.Value=64;
			textBoxSizeCube.Text=Convert.ToString(trackBarCube.Value);
			trackBarCube.Visible=true;
			textBoxSizeCube.Visible=true;
			checkBoxCube.Visible=true;
			// Décocher « Cube » arrête le mode : l'écouteur n'est posé qu'une fois la case cochée.
			checkBoxCube.CheckedChanged-=new System.EventHandler(this.checkBoxCube_CheckedChanged);
			checkBoxCube.Checked=true;
			checkBoxCube.CheckedChanged+=new System.EventHandler(this.checkBoxCube_CheckedChanged);
			fenetreOpenGL.setCube(true);
			fenetreOpenGL.MakeCurrent();
			// The cube window gets the same volume and path as the main view.
			fogl=new FormOpengl(images3D,chemin);
			fogl.Show(this);
			timer1.Start();
		}

		// Fenêtre de choix des caractéristiques et des paramètres de la classification ; vrai sur Ok.
		private unsafe bool ChoixParametreCaracteristqueForm1()
		{
			Form dialogue=Dialogue("Classification",600,400);
			// Any previous selection is released first; free ignores null, so the first call is
			// fine. The new 13-byte block is zeroed by malloc, so all 13 one-byte flags start
			// false.
			Module1.free(CaracteristiqueChoose);
			CaracteristiqueChoose=(bool*)Module1.malloc(13);
			EventHandler choix=new System.EventHandler(this.Choix_Caracteristique_Click);
			EventHandler region=new System.EventHandler(this.Choix_Region_Click);

			StatistiqueOrdre2=Placer(new GroupBox(),dialogue,10,10,260,250,"Statistiques d'ordre 2");
			CheckBox[] ordre2={Moyenne=new CheckBox(),Variance=new CheckBox(),Contraste=new CheckBox(),Correlation=new CheckBox(),Entropie=new CheckBox(),Homogeneite=new CheckBox(),Uniformite=new CheckBox()};
			string[] noms={"Moyenne","Variance","Contraste","Corrélation","Entropie","Homogénéité","Uniformité"};
			for(int i=0;i<7;i++)
			{
				// Two columns: i%2 picks the column and i/2 the row. Example: Entropie (i=4) lands
				// at x=10, y=64.
				Placer(ordre2[i],StatistiqueOrdre2,10+125*(i%2),20+22*(i/2),120,20,noms[i]).Click+=choix;
			}
			Quantification=Placer(new GroupBox(),StatistiqueOrdre2,5,110,250,65,"Quantification");
			trackBarQuantification=Placer(new TrackBar(),Quantification,5,15,180,45,null);
			trackBarQuantification.Minimum=1;
			trackBarQuantification.Maximum=4;
			trackBarQuantification.Scroll+=new System.EventHandler(this.Choix_Quantification_Click);
			textBoxQuantification=Placer(new TextBox(),Quantification,190,20,50,20,null);
			TailleRegion=Placer(new GroupBox(),StatistiqueOrdre2,5,178,250,65,"Taille de la région");
			trackBarTailleRegion=Placer(new TrackBar(),TailleRegion,5,15,180,45,null);
			// The three region track bars share one handler, which tells them apart by sender.
			trackBarTailleRegion.Scroll+=region;
			textBoxTailleRegion=Placer(new TextBox(),TailleRegion,190,20,50,20,null);

			ComposanteConnexe=Placer(new GroupBox(),dialogue,280,10,310,140,"Composantes connexes");
			CheckBox[] connexes={Quantite=new CheckBox(),CompaciteMoyenne=new CheckBox(),CompaciteVariance=new CheckBox(),VolumeMoyen=new CheckBox()};
			string[] nomsConnexes={"Quantité","Compacité moyenne","Compacité variance","Volume moyen"};
			for(int i=0;i<4;i++)
			{
				Placer(connexes[i],ComposanteConnexe,10+150*(i%2),20+22*(i/2),148,20,nomsConnexes[i]).Click+=choix;
			}
			TailleRegion1=Placer(new GroupBox(),ComposanteConnexe,5,68,260,65,"Taille de la région");
			trackBarTailleRegion1=Placer(new TrackBar(),TailleRegion1,5,15,190,45,null);
			trackBarTailleRegion1.Scroll+=region;
			textBoxTailleRegion1=Placer(new TextBox(),TailleRegion1,200,20,50,20,null);

			Directionalite=Placer(new GroupBox(),dialogue,280,155,270,105,"Directionalité");
			RoseDesDirections=Placer(new CheckBox(),Directionalite,10,20,200,20,"Rose des directions");
			RoseDesDirections.Click+=choix;
			TailleRegion2=Placer(new GroupBox(),Directionalite,5,40,260,60,"Taille de la région");
			trackBarTailleRegion2=Placer(new TrackBar(),TailleRegion2,5,12,190,45,null);
			trackBarTailleRegion2.Scroll+=region;
			textBoxTailleRegion2=Placer(new TextBox(),TailleRegion2,200,17,50,20,null);

			Kmeans=Placer(new GroupBox(),dialogue,10,265,260,90,"K-moyennes");
			nbClasse=Placer(new GroupBox(),Kmeans,5,15,170,65,"Nombre de classes");
			trackBarNbClass=Placer(new TrackBar(),nbClasse,5,15,110,45,null);
			trackBarNbClass.Minimum=2;
			trackBarNbClass.Maximum=10;
			trackBarNbClass.Scroll+=new System.EventHandler(this.Choix_Class_Click);
			textBoxNbClass=Placer(new TextBox(),nbClasse,120,20,40,20,null);
			Placer(new Label(),Kmeans,180,20,75,20,"Itérations");
			numericUpDownNbIteration=Placer(new NumericUpDown(),Kmeans,180,45,70,20,null);
			numericUpDownNbIteration.Minimum=1;
			numericUpDownNbIteration.Value=10;
			numericUpDownNbIteration.ValueChanged+=new System.EventHandler(this.numericUpDownNbIteration_ValueChanged);

			groupBoxOption=Placer(new GroupBox(),dialogue,280,265,270,90,"Options");
			checkBoxNonrebinarisation=Placer(new CheckBox(),groupBoxOption,10,18,250,20,"Ne pas rebinariser");
			checkBoxNonrebinarisation.Click+=new System.EventHandler(this.Choix_non_Rebinarisation_Click);
			checkBoxBinarisationConfiguration=Placer(new CheckBox(),groupBoxOption,10,40,250,20,"Binarisation de la configuration");
			checkBoxBinarisationConfiguration.Checked=images3D.binarisationWithConfig;
			checkBoxBinarisationConfiguration.Click+=new System.EventHandler(this.Choix_Binarisation_configuration_Click);
			checkBoxWavelet=Placer(new CheckBox(),groupBoxOption,10,62,250,20,"Ondelettes");
			checkBoxWavelet.Click+=choix;

			// Ok and Annuler are the buttons that Dialogue created and registered as accept and
			// cancel buttons.
			Ok=(Button)dialogue.AcceptButton;
			Annuler=(Button)dialogue.CancelButton;
			// Each handler is called once with its own control as sender, so the text boxes show
			// the starting values before the dialog opens.
			Choix_Quantification_Click(trackBarQuantification,EventArgs.Empty);
			Choix_Region_Click(trackBarTailleRegion,EventArgs.Empty);
			Choix_Region_Click(trackBarTailleRegion1,EventArgs.Empty);
			Choix_Region_Click(trackBarTailleRegion2,EventArgs.Empty);
			Choix_Class_Click(trackBarNbClass,EventArgs.Empty);
			numericUpDownNbIteration_ValueChanged(numericUpDownNbIteration,EventArgs.Empty);
			// The result is read before Dispose; the dialog is modal and owned by the main window.
			bool ok=dialogue.ShowDialog(this)==DialogResult.OK;
			dialogue.Dispose();
			return ok;
		}

		// Vérité terrain : boîtes <region niveau="…" xmin="…" xmax="…" ymin="…" ymax="…" zmin="…"
		// zmax="…"/> (bornes comprises) d'un élément racine ; le reste du volume vaut 0. Elle
		// devient l'image segmentée, affichée.
		private unsafe void genererVeriteTerrain(XmlDocument document)
		{
			// Without a loaded volume nothing is generated and the current segmentation is kept.
			if(images3D==null)
			{
				return;
			}
			int largeur=images3D.largeur, hauteur=images3D.hauteur, profondeur=images3D.profondeur;
			Module1.free(images3D.imageSegmente);
			// malloc zeroes the new block, which gives the value 0 to every voxel outside the
			// listed regions.
			images3D.imageSegmente=(byte*)Module1.malloc((uint)(largeur*hauteur*profondeur));
			// GetElementsByTagName finds region elements at any depth under the root, in document
			// order. Where boxes overlap, the later one wins.
			foreach(XmlElement region in document.DocumentElement.GetElementsByTagName("region"))
			{
				// byte.Parse and int.Parse throw on a missing attribute (empty string), on
				// non-numeric text, or on a level outside 0–255.
				byte niveau=byte.Parse(region.GetAttribute("niveau"));
				// Bounds are clipped to the volume, and an inverted or fully outside box leaves
				// its loop empty. Example: xmin=-5, xmax=300 with largeur 256 fills x = 0 to 255.
				int xmin=Math.Max(0,int.Parse(region.GetAttribute("xmin"))), xmax=Math.Min(largeur-1,int.Parse(region.GetAttribute("xmax")));
				int ymin=Math.Max(0,int.Parse(region.GetAttribute("ymin"))), ymax=Math.Min(hauteur-1,int.Parse(region.GetAttribute("ymax")));
				int zmin=Math.Max(0,int.Parse(region.GetAttribute("zmin"))), zmax=Math.Min(profondeur-1,int.Parse(region.GetAttribute("zmax")));
				// x varies fastest, then y, then z. With largeur and hauteur 256, voxel (1,2,3) is
				// at (3·256+2)·256+1 = 197121.
				for(int z=zmin;z<=zmax;z++)
					for(int y=ymin;y<=ymax;y++)
						for(int x=xmin;x<=xmax;x++)
							images3D.imageSegmente[(z*hauteur+y)*largeur+x]=niveau;
			}
			// Display mode 4 is selected, and the same 4 is passed to preparationTexture along
			// with the progress bar.
			ChoixAffichage=4;
			images3D.preparationTexture(progressBar1,4);
		}
	}
}

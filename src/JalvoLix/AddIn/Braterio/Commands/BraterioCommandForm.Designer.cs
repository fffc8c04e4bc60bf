namespace JalvoLix.AddIn.Braterio.Commands
{
  partial class BraterioCommandForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BraterioCommandForm));
      this.OkButton = new System.Windows.Forms.Button();
      this.CancelButton = new System.Windows.Forms.Button();
      this.MaximumLoadTB = new System.Windows.Forms.TextBox();
      this.MaximumLoadLabel = new System.Windows.Forms.Label();
      this.LoadColorGroupBox = new System.Windows.Forms.GroupBox();
      this.PCLAbelRed = new System.Windows.Forms.Label();
      this.PCLAbelYellow = new System.Windows.Forms.Label();
      this.PCLAbelGreen = new System.Windows.Forms.Label();
      this.RedTextBox = new System.Windows.Forms.TextBox();
      this.YellowTextBox = new System.Windows.Forms.TextBox();
      this.GreenTextBox = new System.Windows.Forms.TextBox();
      this.GreenLabel = new System.Windows.Forms.Label();
      this.YellowLabel = new System.Windows.Forms.Label();
      this.RedLabel = new System.Windows.Forms.Label();
      this.SelectionGroupBox = new System.Windows.Forms.GroupBox();
      this.label1 = new System.Windows.Forms.Label();
      this.LevelComboBox = new System.Windows.Forms.ListBox();
      this.LoadBoxSizeLabel = new System.Windows.Forms.Label();
      this.LoadGridSizeTB = new System.Windows.Forms.TextBox();
      this.LoadColorGroupBox.SuspendLayout();
      this.SelectionGroupBox.SuspendLayout();
      this.SuspendLayout();
      // 
      // OkButton
      // 
      this.OkButton.Location = new System.Drawing.Point(94, 326);
      this.OkButton.Name = "OkButton";
      this.OkButton.Size = new System.Drawing.Size(75, 23);
      this.OkButton.TabIndex = 0;
      this.OkButton.Text = "OK";
      this.OkButton.UseVisualStyleBackColor = true;
      this.OkButton.Click += new System.EventHandler(this.OkButton_Click);
      // 
      // CancelButton
      // 
      this.CancelButton.Location = new System.Drawing.Point(194, 326);
      this.CancelButton.Name = "CancelButton";
      this.CancelButton.Size = new System.Drawing.Size(75, 23);
      this.CancelButton.TabIndex = 1;
      this.CancelButton.Text = "Cancel";
      this.CancelButton.UseVisualStyleBackColor = true;
      this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
      // 
      // MaximumLoadTB
      // 
      this.MaximumLoadTB.Location = new System.Drawing.Point(138, 19);
      this.MaximumLoadTB.Name = "MaximumLoadTB";
      this.MaximumLoadTB.Size = new System.Drawing.Size(81, 20);
      this.MaximumLoadTB.TabIndex = 2;
      this.MaximumLoadTB.Validating += new System.ComponentModel.CancelEventHandler(this.MaximumLoadTB_Validating);
      // 
      // MaximumLoadLabel
      // 
      this.MaximumLoadLabel.AutoSize = true;
      this.MaximumLoadLabel.Location = new System.Drawing.Point(39, 22);
      this.MaximumLoadLabel.Name = "MaximumLoadLabel";
      this.MaximumLoadLabel.Size = new System.Drawing.Size(94, 13);
      this.MaximumLoadLabel.TabIndex = 3;
      this.MaximumLoadLabel.Text = "Slab Design Load:";
      // 
      // LoadColorGroupBox
      // 
      this.LoadColorGroupBox.Controls.Add(this.PCLAbelRed);
      this.LoadColorGroupBox.Controls.Add(this.PCLAbelYellow);
      this.LoadColorGroupBox.Controls.Add(this.PCLAbelGreen);
      this.LoadColorGroupBox.Controls.Add(this.RedTextBox);
      this.LoadColorGroupBox.Controls.Add(this.YellowTextBox);
      this.LoadColorGroupBox.Controls.Add(this.GreenTextBox);
      this.LoadColorGroupBox.Controls.Add(this.GreenLabel);
      this.LoadColorGroupBox.Controls.Add(this.YellowLabel);
      this.LoadColorGroupBox.Controls.Add(this.RedLabel);
      this.LoadColorGroupBox.Location = new System.Drawing.Point(42, 83);
      this.LoadColorGroupBox.Name = "LoadColorGroupBox";
      this.LoadColorGroupBox.Size = new System.Drawing.Size(177, 105);
      this.LoadColorGroupBox.TabIndex = 6;
      this.LoadColorGroupBox.TabStop = false;
      this.LoadColorGroupBox.Text = "Load Colors";
      // 
      // PCLAbelRed
      // 
      this.PCLAbelRed.AutoSize = true;
      this.PCLAbelRed.Location = new System.Drawing.Point(105, 71);
      this.PCLAbelRed.Name = "PCLAbelRed";
      this.PCLAbelRed.Size = new System.Drawing.Size(15, 13);
      this.PCLAbelRed.TabIndex = 15;
      this.PCLAbelRed.Text = "%";
      // 
      // PCLAbelYellow
      // 
      this.PCLAbelYellow.AutoSize = true;
      this.PCLAbelYellow.Location = new System.Drawing.Point(105, 47);
      this.PCLAbelYellow.Name = "PCLAbelYellow";
      this.PCLAbelYellow.Size = new System.Drawing.Size(15, 13);
      this.PCLAbelYellow.TabIndex = 14;
      this.PCLAbelYellow.Text = "%";
      // 
      // PCLAbelGreen
      // 
      this.PCLAbelGreen.AutoSize = true;
      this.PCLAbelGreen.Location = new System.Drawing.Point(105, 23);
      this.PCLAbelGreen.Name = "PCLAbelGreen";
      this.PCLAbelGreen.Size = new System.Drawing.Size(15, 13);
      this.PCLAbelGreen.TabIndex = 13;
      this.PCLAbelGreen.Text = "%";
      // 
      // RedTextBox
      // 
      this.RedTextBox.Enabled = false;
      this.RedTextBox.Location = new System.Drawing.Point(68, 68);
      this.RedTextBox.Name = "RedTextBox";
      this.RedTextBox.Size = new System.Drawing.Size(31, 20);
      this.RedTextBox.TabIndex = 2;
      this.RedTextBox.Text = "100";
      // 
      // YellowTextBox
      // 
      this.YellowTextBox.Location = new System.Drawing.Point(68, 44);
      this.YellowTextBox.Name = "YellowTextBox";
      this.YellowTextBox.Size = new System.Drawing.Size(31, 20);
      this.YellowTextBox.TabIndex = 1;
      this.YellowTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.YellowTextBox_Validating);
      // 
      // GreenTextBox
      // 
      this.GreenTextBox.Enabled = false;
      this.GreenTextBox.Location = new System.Drawing.Point(68, 20);
      this.GreenTextBox.Name = "GreenTextBox";
      this.GreenTextBox.Size = new System.Drawing.Size(31, 20);
      this.GreenTextBox.TabIndex = 0;
      this.GreenTextBox.Text = "0";
      // 
      // GreenLabel
      // 
      this.GreenLabel.AutoSize = true;
      this.GreenLabel.Location = new System.Drawing.Point(23, 23);
      this.GreenLabel.Name = "GreenLabel";
      this.GreenLabel.Size = new System.Drawing.Size(39, 13);
      this.GreenLabel.TabIndex = 7;
      this.GreenLabel.Text = "Green:";
      // 
      // YellowLabel
      // 
      this.YellowLabel.AutoSize = true;
      this.YellowLabel.Location = new System.Drawing.Point(23, 47);
      this.YellowLabel.Name = "YellowLabel";
      this.YellowLabel.Size = new System.Drawing.Size(38, 13);
      this.YellowLabel.TabIndex = 7;
      this.YellowLabel.Text = "Yellow";
      // 
      // RedLabel
      // 
      this.RedLabel.AutoSize = true;
      this.RedLabel.Location = new System.Drawing.Point(23, 71);
      this.RedLabel.Name = "RedLabel";
      this.RedLabel.Size = new System.Drawing.Size(30, 13);
      this.RedLabel.TabIndex = 6;
      this.RedLabel.Text = "Red:";
      // 
      // SelectionGroupBox
      // 
      this.SelectionGroupBox.Controls.Add(this.label1);
      this.SelectionGroupBox.Controls.Add(this.LevelComboBox);
      this.SelectionGroupBox.Location = new System.Drawing.Point(42, 203);
      this.SelectionGroupBox.Name = "SelectionGroupBox";
      this.SelectionGroupBox.Size = new System.Drawing.Size(227, 99);
      this.SelectionGroupBox.TabIndex = 7;
      this.SelectionGroupBox.TabStop = false;
      this.SelectionGroupBox.Text = "Slab Selection";
      // 
      // label1
      // 
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(8, 15);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(68, 13);
      this.label1.TabIndex = 1;
      this.label1.Text = "Select level: ";
      // 
      // LevelComboBox
      // 
      this.LevelComboBox.FormattingEnabled = true;
      this.LevelComboBox.Location = new System.Drawing.Point(82, 17);
      this.LevelComboBox.Name = "LevelComboBox";
      this.LevelComboBox.Size = new System.Drawing.Size(130, 79);
      this.LevelComboBox.TabIndex = 0;
      // 
      // LoadBoxSizeLabel
      // 
      this.LoadBoxSizeLabel.AutoSize = true;
      this.LoadBoxSizeLabel.Location = new System.Drawing.Point(39, 52);
      this.LoadBoxSizeLabel.Name = "LoadBoxSizeLabel";
      this.LoadBoxSizeLabel.Size = new System.Drawing.Size(79, 13);
      this.LoadBoxSizeLabel.TabIndex = 8;
      this.LoadBoxSizeLabel.Text = "Load Grid Size:";
      // 
      // LoadGridSizeTB
      // 
      this.LoadGridSizeTB.Location = new System.Drawing.Point(138, 49);
      this.LoadGridSizeTB.Name = "LoadGridSizeTB";
      this.LoadGridSizeTB.Size = new System.Drawing.Size(81, 20);
      this.LoadGridSizeTB.TabIndex = 3;
      this.LoadGridSizeTB.Validating += new System.ComponentModel.CancelEventHandler(this.LoadGridSizeTB_Validating);
      // 
      // BraterioCommandForm
      // 
      this.AcceptButton = this.OkButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(312, 377);
      this.Controls.Add(this.LoadGridSizeTB);
      this.Controls.Add(this.LoadBoxSizeLabel);
      this.Controls.Add(this.SelectionGroupBox);
      this.Controls.Add(this.LoadColorGroupBox);
      this.Controls.Add(this.MaximumLoadLabel);
      this.Controls.Add(this.MaximumLoadTB);
      this.Controls.Add(this.CancelButton);
      this.Controls.Add(this.OkButton);
      this.Name = "BraterioCommandForm";
      this.Text = "BRATERIO Heat Map";
      this.LoadColorGroupBox.ResumeLayout(false);
      this.LoadColorGroupBox.PerformLayout();
      this.SelectionGroupBox.ResumeLayout(false);
      this.SelectionGroupBox.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    private System.Windows.Forms.Button OkButton;
    private new System.Windows.Forms.Button CancelButton;
    private System.Windows.Forms.TextBox MaximumLoadTB;
    private System.Windows.Forms.Label MaximumLoadLabel;
    private System.Windows.Forms.GroupBox LoadColorGroupBox;
    private System.Windows.Forms.Label PCLAbelRed;
    private System.Windows.Forms.Label PCLAbelYellow;
    private System.Windows.Forms.Label PCLAbelGreen;
    private System.Windows.Forms.TextBox RedTextBox;
    private System.Windows.Forms.TextBox YellowTextBox;
    private System.Windows.Forms.TextBox GreenTextBox;
    private System.Windows.Forms.Label GreenLabel;
    private System.Windows.Forms.Label YellowLabel;
    private System.Windows.Forms.Label RedLabel;
    private System.Windows.Forms.GroupBox SelectionGroupBox;
    private System.Windows.Forms.ListBox LevelComboBox;
    private System.Windows.Forms.Label LoadBoxSizeLabel;
    private System.Windows.Forms.TextBox LoadGridSizeTB;
    private System.Windows.Forms.Label label1;
  }
}

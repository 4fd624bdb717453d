namespace ValnoNex.Forms
{
    partial class FrmConfiguracao
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btnSalvar;
        public System.Windows.Forms.TextBox txtIp;
        private System.Windows.Forms.Label lblIP;
        private System.Windows.Forms.Label lblLoja;
        public System.Windows.Forms.TextBox txtLoja;
        private System.Windows.Forms.Label lblPDV;
        public System.Windows.Forms.TextBox txtPDV;
        private System.Windows.Forms.Label lblTempoEspera;
        private System.Windows.Forms.Label lblQtdTransacoes;
        public System.Windows.Forms.NumericUpDown nmrTempoEspera;
        public System.Windows.Forms.NumericUpDown nmrQtdTransacoes;
        private System.Windows.Forms.Button btnFechar;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnSalvar = new System.Windows.Forms.Button();
            this.txtIp = new System.Windows.Forms.TextBox();
            this.lblIP = new System.Windows.Forms.Label();
            this.lblLoja = new System.Windows.Forms.Label();
            this.txtLoja = new System.Windows.Forms.TextBox();
            this.lblPDV = new System.Windows.Forms.Label();
            this.txtPDV = new System.Windows.Forms.TextBox();
            this.lblTempoEspera = new System.Windows.Forms.Label();
            this.lblQtdTransacoes = new System.Windows.Forms.Label();
            this.nmrTempoEspera = new System.Windows.Forms.NumericUpDown();
            this.nmrQtdTransacoes = new System.Windows.Forms.NumericUpDown();
            this.btnFechar = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nmrTempoEspera)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nmrQtdTransacoes)).BeginInit();
            this.SuspendLayout();
            // 
            // btnSalvar
            // 
            this.btnSalvar.Location = new System.Drawing.Point(198, 207);
            this.btnSalvar.Name = "btnSalvar";
            this.btnSalvar.Size = new System.Drawing.Size(75, 23);
            this.btnSalvar.TabIndex = 0;
            this.btnSalvar.Text = "Salvar";
            this.btnSalvar.UseVisualStyleBackColor = true;
            this.btnSalvar.Click += new System.EventHandler(this.btnSalvar_Click);
            // 
            // txtIp
            // 
            this.txtIp.Enabled = false;
            this.txtIp.Location = new System.Drawing.Point(12, 25);
            this.txtIp.Name = "txtIp";
            this.txtIp.Size = new System.Drawing.Size(261, 20);
            this.txtIp.TabIndex = 1;
            // 
            // lblIP
            // 
            this.lblIP.AutoSize = true;
            this.lblIP.Location = new System.Drawing.Point(9, 9);
            this.lblIP.Name = "lblIP";
            this.lblIP.Size = new System.Drawing.Size(17, 13);
            this.lblIP.TabIndex = 0;
            this.lblIP.Text = "IP";
            // 
            // lblLoja
            // 
            this.lblLoja.AutoSize = true;
            this.lblLoja.Location = new System.Drawing.Point(9, 48);
            this.lblLoja.Name = "lblLoja";
            this.lblLoja.Size = new System.Drawing.Size(27, 13);
            this.lblLoja.TabIndex = 0;
            this.lblLoja.Text = "Loja";
            // 
            // txtLoja
            // 
            this.txtLoja.Enabled = false;
            this.txtLoja.Location = new System.Drawing.Point(12, 64);
            this.txtLoja.Name = "txtLoja";
            this.txtLoja.Size = new System.Drawing.Size(261, 20);
            this.txtLoja.TabIndex = 2;
            // 
            // lblPDV
            // 
            this.lblPDV.AutoSize = true;
            this.lblPDV.Location = new System.Drawing.Point(9, 87);
            this.lblPDV.Name = "lblPDV";
            this.lblPDV.Size = new System.Drawing.Size(29, 13);
            this.lblPDV.TabIndex = 0;
            this.lblPDV.Text = "PDV";
            // 
            // txtPDV
            // 
            this.txtPDV.Location = new System.Drawing.Point(12, 103);
            this.txtPDV.Name = "txtPDV";
            this.txtPDV.Size = new System.Drawing.Size(261, 20);
            this.txtPDV.TabIndex = 3;
            // 
            // lblTempoEspera
            // 
            this.lblTempoEspera.AutoSize = true;
            this.lblTempoEspera.Location = new System.Drawing.Point(9, 126);
            this.lblTempoEspera.Name = "lblTempoEspera";
            this.lblTempoEspera.Size = new System.Drawing.Size(76, 13);
            this.lblTempoEspera.TabIndex = 0;
            this.lblTempoEspera.Text = "Tempo Espera";
            // 
            // lblQtdTransacoes
            // 
            this.lblQtdTransacoes.AutoSize = true;
            this.lblQtdTransacoes.Location = new System.Drawing.Point(11, 165);
            this.lblQtdTransacoes.Name = "lblQtdTransacoes";
            this.lblQtdTransacoes.Size = new System.Drawing.Size(121, 13);
            this.lblQtdTransacoes.TabIndex = 0;
            this.lblQtdTransacoes.Text = "Quantidade Transações";
            // 
            // nmrTempoEspera
            // 
            this.nmrTempoEspera.Location = new System.Drawing.Point(12, 143);
            this.nmrTempoEspera.Name = "nmrTempoEspera";
            this.nmrTempoEspera.Size = new System.Drawing.Size(261, 20);
            this.nmrTempoEspera.TabIndex = 4;
            // 
            // nmrQtdTransacoes
            // 
            this.nmrQtdTransacoes.Location = new System.Drawing.Point(12, 181);
            this.nmrQtdTransacoes.Name = "nmrQtdTransacoes";
            this.nmrQtdTransacoes.Size = new System.Drawing.Size(261, 20);
            this.nmrQtdTransacoes.TabIndex = 5;
            // 
            // btnFechar
            // 
            this.btnFechar.Location = new System.Drawing.Point(117, 207);
            this.btnFechar.Name = "btnFechar";
            this.btnFechar.Size = new System.Drawing.Size(75, 23);
            this.btnFechar.TabIndex = 6;
            this.btnFechar.Text = "Fechar";
            this.btnFechar.UseVisualStyleBackColor = true;
            this.btnFechar.Click += new System.EventHandler(this.btnFechar_Click);
            // 
            // FrmConfiguracao
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(285, 236);
            this.ControlBox = false;
            this.Controls.Add(this.btnFechar);
            this.Controls.Add(this.nmrQtdTransacoes);
            this.Controls.Add(this.nmrTempoEspera);
            this.Controls.Add(this.lblQtdTransacoes);
            this.Controls.Add(this.lblTempoEspera);
            this.Controls.Add(this.lblPDV);
            this.Controls.Add(this.txtPDV);
            this.Controls.Add(this.lblLoja);
            this.Controls.Add(this.txtLoja);
            this.Controls.Add(this.lblIP);
            this.Controls.Add(this.txtIp);
            this.Controls.Add(this.btnSalvar);
            this.Text = "Configuração";
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmConfiguracao";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.nmrTempoEspera)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nmrQtdTransacoes)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

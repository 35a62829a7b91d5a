/*
 * Shows a full-screen sales dashboard that reloads itself every 10 seconds. Each load runs three
 * steps in order: the month title, then the growth cards, then the column chart. Every total comes
 * from its own query on a fresh connection from the shared Conexao. The cards compare current
 * month and year totals with the previous ones and subtract fixed targets. The chart plots this
 * year's monthly sales and labels each bar with its growth against the month before. An exception
 * during a load leaves whatever was already on screen.
 */
using ScottPlot;
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Color = ScottPlot.Color;

namespace PainelNovo
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One Conexao is shared by every query, and each query opens and disposes its own
        /// connection from it.
        /// </summary>
        private readonly Conexao conn = new Conexao();

        private System.Windows.Threading.DispatcherTimer timerAtualizacao;

        // METAS
        private readonly float metaCrescimentoPercentual = 10f;
        /// <summary>
        /// Both targets are in percentage points and are subtracted from the computed growth to
        /// give the result shown on each card.
        /// </summary>
        private readonly float metaCrescimentoAnualPercentual = 60f;

        public MainWindow()
        {
            InitializeComponent();
            EntrarModoTelaCheia();
            // The first load runs here, before the timer starts, so data appears at once instead
            // of after the first 10-second tick.
            CarregarPainel();
            IniciarAutoAtualizacao();
        }

        // ============================
        // CARREGAR PAINEL
        // ============================
        private void CarregarPainel()
        {
            try
            {
                AtualizarMesAtual();
                AtualizarCards();
                CarregarGraficoColunas();

                // força animação ao carregar
                AnimarCard(CardCrescimentoMensal);
                AnimarCard(CardCrescimentoAnual);
            }
            catch (Exception)
            {
                // The database is unreachable or a query timed out: the last values stay on
                // screen and the next tick tries again, instead of the dashboard crashing.
            }
        }
        private void IniciarAutoAtualizacao()
        {
            timerAtualizacao = new System.Windows.Threading.DispatcherTimer();
            // DispatcherTimer ticks run on the UI thread, so the window is unresponsive while a
            // reload's queries run.
            timerAtualizacao.Interval = TimeSpan.FromSeconds(10);
            timerAtualizacao.Tick += (s, e) =>
            {
                CarregarPainel();
            };
            timerAtualizacao.Start();
        }


        // ============================
        // MÊS ATUAL (TITLE)
        // ============================
        private void AtualizarMesAtual()
        {
            // The month name comes from the current thread culture and the client clock, while the
            // queries use the database server's GETDATE.
            string mes = DateTime.Now.ToString("MMMM");
            // Only the first letter is raised, so a name such as "março" becomes "Março".
            mes = char.ToUpper(mes[0]) + mes[1..];


            TxtMesAtual.Text = mes;
        }
        private void AnimarCard(System.Windows.Controls.Border card)
        {
            // FindResource throws when the storyboard key is missing, and CarregarPainel then
            // catches that exception.
            var story = (Storyboard)FindResource("PulseAnimation");
            story.Begin(card);
        }


        // ============================
        // CARDS DE CRESCIMENTO + TARGET + RESULTADO
        // ============================
        private void AtualizarCards()
        {
            // Each of these four calls opens a separate connection.
            float mesAnterior = BuscarTotalMesAnterior();
            float mesAtual = BuscarTotalMesAtual();

            float anoAnterior = BuscarTotalAnoAnterior();
            float anoAtual = BuscarTotalAnoAtual();

            // CRESCIMENTO MENSAL
            float crescimentoMensal = mesAnterior > 0
                ? (mesAtual / mesAnterior * 100f)
                : 0;

            // This turns the ratio into a change. Current 120 against previous 100 gives 120,
            // shown as 20%. Current 80 gives -20%. A current total of 0 gives -100%. No previous
            // total shows 0%.
            if (mesAnterior > 0)
                crescimentoMensal = crescimentoMensal - 100f;

            // Example: growth 20 against target 10 gives 10, shown in green; growth 5 gives -5,
            // shown in red. A result of exactly 0 is green.
            float resultadoMensal = crescimentoMensal - metaCrescimentoPercentual;

            // CRESCIMENTO ANUAL
            float crescimentoAnual = anoAnterior > 0
                ? (anoAtual / anoAnterior * 100f)
                : 0;

            // With no sales last year the growth stays 0, so the result is -60 and shows in red.
            if (anoAnterior > 0)
                crescimentoAnual = crescimentoAnual - 100f;

            float resultadoAnual = crescimentoAnual - metaCrescimentoAnualPercentual;

            // Mensal
            TxtCrescimentoMensalValor.Text = $"{crescimentoMensal:0}%";
            // The "0" format rounds to whole percent, so 19.6 is shown as 20%.
            TxtCrescimentoMensalMeta.Text = $"Meta: {metaCrescimentoPercentual:0}%";
            TxtCrescimentoMensalResultado.Text =
                 $"Resultado: {resultadoMensal:0}%";

            TxtCrescimentoMensalResultado.Foreground =
                resultadoMensal < 0
                ? Brushes.Red
                : Brushes.LightGreen;


            // Anual
            TxtCrescimentoAnualValor.Text = $"{crescimentoAnual:0}%";
            TxtCrescimentoAnualMeta.Text = $"Meta: {metaCrescimentoAnualPercentual:0}%";
            TxtCrescimentoAnualResultado.Text =
                 $"Resultado: {resultadoAnual:0}%";

            TxtCrescimentoAnualResultado.Foreground =
                resultadoAnual < 0
                ? Brushes.Red
                : Brushes.LightGreen;


        }

        // ============================
        // FUNÇÕES DE CÁLCULO
        // ============================
        private float BuscarTotalMesAnterior()
        {
            using SqlConnection cnn = conn.NovaConexao();

            // The monthly totals add sales and service orders. Taking MONTH and YEAR of the same
            // shifted date makes January compare with December of the previous year.
            string sql = @"
        SELECT
            (SELECT ISNULL(SUM(TotalVenda),0)
             FROM VendaC
             WHERE 
                MONTH(DataMovimento) = MONTH(DATEADD(MONTH,-1,GETDATE()))
                AND YEAR(DataMovimento) = YEAR(DATEADD(MONTH,-1,GETDATE())))
        +
            (SELECT ISNULL(SUM(TotalOS),0)
             FROM OrdemServicoC
             WHERE 
                MONTH(DataFechamento) = MONTH(DATEADD(MONTH,-1,GETDATE()))
                AND YEAR(DataFechamento) = YEAR(DATEADD(MONTH,-1,GETDATE())))
        AS Total;
    ";

            using var cmd = new SqlCommand(sql, cnn);
            // ISNULL makes the query return 0 when there are no rows, so Convert gets a number
            // instead of a null.
            return Convert.ToSingle(cmd.ExecuteScalar());
        }

        private float BuscarTotalMesAtual()
        {
            using SqlConnection cnn = conn.NovaConexao();

            string sql = @"
        SELECT 
            (SELECT ISNULL(SUM(TotalVenda),0)
             FROM VendaC
             WHERE MONTH(DataMovimento) = MONTH(GETDATE())
               AND YEAR(DataMovimento) = YEAR(GETDATE()))
        +
            (SELECT ISNULL(SUM(TotalOS),0)
             FROM OrdemServicoC
             WHERE MONTH(DataFechamento) = MONTH(GETDATE())
               AND YEAR(DataFechamento) = YEAR(GETDATE()))
        AS Total;
    ";

            using var cmd = new SqlCommand(sql, cnn);
            return Convert.ToSingle(cmd.ExecuteScalar());
        }

        private float BuscarTotalAnoAnterior()
        {
            using var cnn = conn.NovaConexao();

            // The yearly totals, unlike the monthly ones, sum only VendaC. The whole previous year
            // is compared with the current year to date.
            string sql = @"
                SELECT ISNULL(SUM(TotalVenda),0)
                FROM VendaC
                WHERE YEAR(DataMovimento) = YEAR(GETDATE()) - 1;
            ";

            using var cmd = new SqlCommand(sql, cnn);
            return Convert.ToSingle(cmd.ExecuteScalar());
        }

        private float BuscarTotalAnoAtual()
        {
            using var cnn = conn.NovaConexao();

            string sql = @"
                SELECT ISNULL(SUM(TotalVenda),0)
                FROM VendaC
                WHERE YEAR(DataMovimento) = YEAR(GETDATE());
            ";

            using var cmd = new SqlCommand(sql, cnn);
            return Convert.ToSingle(cmd.ExecuteScalar());
        }


        // ============================
        // GRÁFICO COLUNAS (CRESCIMENTO MENSAL)
        // ============================
        private void CarregarGraficoColunas()
        {
            var totais = new System.Collections.Generic.List<double>();

            // This makes twelve queries on twelve connections; months after the current one return
            // 0.
            for (int m = 1; m <= 12; m++)
                totais.Add(BuscarTotalMesGrafico(m));

            var plt = GraficoColunas.Plot;
            plt.Clear();

            var barras = plt.Add.Bars(totais.ToArray());

            // 🎨 GRADIENTE AZUL PROFUNDO
            Color[] cores =
            {
        Color.FromHex("#0D47A1"),
        Color.FromHex("#1565C0"),
        Color.FromHex("#1E88E5"),
        Color.FromHex("#42A5F5"),
        Color.FromHex("#4FC3F7"),
        Color.FromHex("#80DEEA")
    };

            // This is 12, one bar per month, so total - 1 is never zero here.
            int total = barras.Bars.Count;

            for (int i = 0; i < total; i++)
            {
                // Maps the bar position linearly onto the six colours: bar 0 gets colour 0, bar 11
                // gets colour 5, and bar 5 gets 5/11*5 = 2.27, which rounds to colour 2.
                int index = (int)Math.Round(
                    (double)i / (total - 1) * (cores.Length - 1)
                );

                barras.Bars[i].FillColor = cores[index];
                // The border is a 30% darker shade of the fill, which keeps adjacent bars
                // distinct.
                barras.Bars[i].LineColor = cores[index].Darken(0.3);
                barras.Bars[i].LineWidth = 1;
            }

            // 🔹 CALCULA CRESCIMENTO MENSAL REAL
            double[] crescimentos = new double[12];

            for (int i = 0; i < 12; i++)
            {
                double mesAtual = totais[i];
                // January is compared with itself, so its ratio is 100 and its growth is 0.
                double mesAnterior = (i == 0) ? totais[i] : totais[i - 1];

                double crescimento = 0;

                // A month after a zero month shows 0%, and so does a month after the current one,
                // which has no rows yet. A past month that is zero after a nonzero one shows -100%.
                if (mesAnterior > 0 && i < DateTime.Now.Month)
                    crescimento = (mesAtual / mesAnterior * 100.0) - 100.0;

                crescimentos[i] = crescimento; // JANEIRO = 0
            }

            // 🔹 TEXTO EM CIMA DAS BARRAS (PORCENTAGEM, SEM SINAL)
            for (int i = 0; i < totais.Count; i++)
            {
                double y = totais[i];

                // The label is placed 3% above the bar's top, at x = i, so it follows the bar
                // height. A zero bar puts its label on the baseline.
                var txt = plt.Add.Text($"{crescimentos[i]:0}%", i, y + y * 0.03);
                txt.LabelFontColor = ScottPlot.Colors.White;
                txt.LabelFontSize = 18;
                txt.LabelBold = true;
                txt.LabelAlignment = ScottPlot.Alignment.LowerCenter;
            }

            // EIXO DOS MESES
            string[] meses = {
        "Jan","Fev","Mar","Abr","Mai","Jun",
        "Jul","Ago","Set","Out","Nov","Dez"
    };

            // Positions 0 to 11 match the x values the bars and labels use, so each month name
            // sits under its bar.
            double[] posicoes = Enumerable.Range(0, 12)
                                          .Select(i => (double)i)
                                          .ToArray();

            plt.Axes.Bottom.SetTicks(posicoes, meses);

            plt.Title("Crescimento Mensal (%)");
            // The figure and data areas share one dark colour, so the plot blends into the window.
            plt.FigureBackground.Color = new ScottPlot.Color(13, 17, 23);
            plt.DataBackground.Color = new ScottPlot.Color(13, 17, 23);
            plt.Grid.MajorLineColor = new ScottPlot.Color(55, 65, 81);
            // ESCONDE O EIXO Y (ELE APARECIA E SOMIA NOS MESES/OUTROS)
            plt.Axes.Left.TickLabelStyle.IsVisible = false;



            // The control redraws only on Refresh, so the cleared and rebuilt plot would not
            // appear without this call.
            GraficoColunas.Refresh();
        }

        private double BuscarTotalMesGrafico(int mes)
        {
            using var cnn = conn.NovaConexao();

            string sql = @"
                SELECT ISNULL(SUM(TotalVenda),0)
                FROM VendaC
                WHERE MONTH(DataMovimento) = @mes
                  AND YEAR(DataMovimento) = YEAR(GETDATE());
            ";

            using var cmd = new SqlCommand(sql, cnn);
            // The month goes in as a parameter rather than as text in the query. The year still
            // comes from the server clock.
            cmd.Parameters.AddWithValue("@mes", mes);

            return Convert.ToDouble(cmd.ExecuteScalar());
        }
        
        private void BtnFechar_Click(object sender, RoutedEventArgs e)
        {
            // The window has no title bar, so this button is the way to end the application.
            Application.Current.Shutdown();
        }
        private void EntrarModoTelaCheia()
        {
            WindowState = WindowState.Maximized;
            // Topmost keeps the dashboard above other windows.
            Topmost = true;
            WindowStyle = WindowStyle.None;
        }

    }
}

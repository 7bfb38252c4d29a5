/*
 * Shows a small borderless, always-on-top strip that sits on the bottom taskbar near its right
 * edge and reports the current mode. The mode is one of three: a port value read from the current
 * user's registry, a lock icon when ClientMainForm.internetLocked is set, or the class-mode text.
 * Load sizes everything from the taskbar height, restores the saved X position and starts a
 * 4-second WinForms timer. Each Timer_Tick samples the taskbar pixel for colours, re-reads the
 * flags, updates icon and text, snaps the window back onto the taskbar, re-asserts topmost, and
 * hides the form by zero opacity when there is nothing to show. Dragging moves the form
 * horizontally only, and releasing the mouse saves the new X for the next start.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using Client;
using System.Management;
using System.Threading;

namespace User
{
    public class TaskbarForm : Form
    {
        #region DllImport
        /// <summary>
        /// Extended-style bit that makes the window layered; Load ORs it into the existing style so
        /// that the TransparencyKey colour can be keyed out.
        /// </summary>
        private const int WS_EX_LAYERED = 0x80000;

        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read and write the extended window
        /// style.
        /// </summary>
        private const int GWL_EXSTYLE = -20;

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetLayeredWindowAttributes")]
        static extern bool SetLayeredWindowAttributes(IntPtr hWnd, int crKey, byte bAlpha, int dwFlags);

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        static public extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        private static extern bool SetWindowPos(
            IntPtr hWnd,
            IntPtr hWndInsertAfter,
            int X,
            int Y,
            int cx,
            int cy,
            uint uFlags);



        /// <summary>
        /// Lets only one SetWindowPos call run at a time; a tick that reaches SetWindowPosAsync
        /// while another call is still running waits here.
        /// </summary>
        private SemaphoreSlim semaphoreWindowPos = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Runs the native SetWindowPos on a thread-pool thread and awaits it, so the calling UI
        /// thread is free meanwhile. The semaphore is released in finally even if the call throws,
        /// so a failed call does not block later ones.
        /// </summary>
        private async Task SetWindowPosAsync(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags)
        {
            await semaphoreWindowPos.WaitAsync();

            try
            {
                await Task.Run(() =>
                {
                    SetWindowPos(hWnd, hWndInsertAfter, X, Y, cx, cy, uFlags);
                });
            }
            finally
            {
                semaphoreWindowPos.Release();
            }
        }

        /// <summary>
        /// Guards Timer_Tick. A tick takes it with a zero timeout, so if the previous tick is still
        /// awaiting, the new tick is dropped rather than queued.
        /// </summary>
        private SemaphoreSlim semaphoreTimer = new SemaphoreSlim(1, 1);


        /// <summary>
        /// SetWindowPos flags that keep the current position and size and do not activate the
        /// window, so the call changes only the z-order.
        /// </summary>
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOACTIVATE = 0x0010;
        #endregion

        /// <summary>
        /// A WinForms timer, so Tick runs on the UI thread and can touch controls directly;
        /// FormClosing stops and disposes it.
        /// </summary>
        private System.Windows.Forms.Timer _timer;

        /// <summary>
        /// Set by FormClosing; every tick after that returns at once.
        /// </summary>
        private bool isClosing = false;

        /// <summary>
        /// Static geometry shared by all instances. Example: with a 1080-pixel screen and a
        /// 1040-pixel working area, taskbarHeight = 1080 - 1040 - 1 = 39 and formWidth = 4 * 39 =
        /// 156.
        /// </summary>
        private static int xPosition;
        private static int taskbarHeight;
        private static int formWidth;

        private Label label;
        private PictureBox pictureBox;

        /// <summary>
        /// pixelColor is the sampled taskbar pixel, written as a side effect of
        /// GetTaskbarColorComplement; complementColor is its RGB inverse, used for the text.
        /// </summary>
        private Color complementColor;
        private Color pixelColor;

        /// <summary>
        /// Last mode text written by the empty-port branch of Timer_Tick; comparing against it
        /// avoids reassigning text that has not changed.
        /// </summary>
        private string controlMessage = "";

        /// <summary>
        /// Wires Load and the drag handlers on the form; Load attaches the same drag handlers to
        /// the label once the label exists.
        /// </summary>
        public TaskbarForm()
        {
            InitializeComponent();
            ClientMainForm.SetIconBasedOnOEM(this);
            this.Load += TaskbarForm_Load;
            this.MouseDown += TaskbarForm_MouseDown;
            this.MouseUp += TaskbarForm_MouseUp;
            this.MouseMove += TaskbarForm_MouseMove;
            this.DoubleBuffered = true;
        }

        /// <summary>
        /// Builds the whole widget. The form starts at zero opacity and stays invisible until a
        /// tick finds something to show.
        /// </summary>
        private void TaskbarForm_Load(object sender, EventArgs e)
        {
            this.Opacity = 0;
            this.ShowInTaskbar = false;

            // Adds the layered bit to the current extended style instead of replacing the style.
            SetWindowLong(this.Handle, GWL_EXSTYLE, GetWindowLong(this.Handle, GWL_EXSTYLE) | WS_EX_LAYERED);

            try
            {
                // GetTaskbarColorComplement must run first because it is what fills pixelColor.
                // Using the taskbar's own colour as both BackColor and TransparencyKey keys out
                // the background, so only the icon and text show over the taskbar. Any failure
                // falls back to a fixed near-black key.
                complementColor = GetTaskbarColorComplement();

                this.BackColor = pixelColor;
                this.TransparencyKey = this.BackColor;
            }
            catch
            {
                this.BackColor = ColorTranslator.FromHtml("#000002");

                this.TransparencyKey = this.BackColor;

            }

            // Taskbar height is the gap between screen bounds and working area, minus one; the
            // code places the widget at the bottom edge using this value.
            taskbarHeight = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height - 1;

            // Width is four taskbar heights, e.g. 39 gives 156.
            formWidth = taskbarHeight * 4;

            this.Size = new Size(formWidth, taskbarHeight);
            this.ClientSize = new Size(formWidth, taskbarHeight);

            

            try
            {
                using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(@"Software\bratania"))
                {
                    if (!IsServer())
                    {
                        object possValue = subKey.GetValue("comLocation");

                        // Reads the X saved by TaskbarForm_MouseUp. Registry value names are
                        // case-insensitive, so "comLocation" here matches "comlocation" there.
                        // Without a value the default is three widget widths left of the right
                        // edge, e.g. 1920 - 3 * 156 = 1452. A non-DWORD value makes the cast throw
                        // and falls to the catch default.
                        xPosition = (possValue == null ? Screen.PrimaryScreen.Bounds.Width - formWidth * 3 : (int)possValue);
                    }
                    else
                    {
                        object possValue = subKey.GetValue("comLocation");

                        xPosition = (possValue == null ? Screen.PrimaryScreen.Bounds.Width - formWidth * 3 : (int)possValue);
                    }
                }
            } catch
            {
                // Reached if the key cannot be opened or the value is not an int; uses the same
                // default of three widths from the right edge.
                xPosition = Screen.PrimaryScreen.Bounds.Width - formWidth * 3;
            }


            // Bottom row of the primary screen; with the numbers above, Y = 1080 - 39 = 1041.
            this.Location = new Point(xPosition, Screen.PrimaryScreen.Bounds.Height - taskbarHeight);

            // TopMost here, together with the HWND_TOPMOST SetWindowPos in each tick, keeps the
            // strip above the taskbar.
            this.TopMost = true;

            this.ControlBox = false;

            this.Text = string.Empty;

            this.FormBorderStyle = FormBorderStyle.None;





            // The icon is square and two thirds of the taskbar height, e.g. round(78 / 3) = 26 for
            // a 39-pixel bar; it is centred vertically at the left edge.
            var imageWidth = (int)Math.Round((((double)taskbarHeight * 2) / 3));
            var imageHeight = imageWidth;

            // GetImage("default") returns null, so the icon area stays empty until a tick chooses
            // an image.
            pictureBox = new PictureBox
            {
                Image = GetImage("default"),
                SizeMode = PictureBoxSizeMode.Zoom,
                Size = new Size(imageWidth, imageHeight),
            };
            pictureBox.Location = new Point(0, (this.ClientSize.Height - pictureBox.Height) / 2);
            this.Controls.Add(pictureBox);


            var fontSizeDivisor = 3.5;
            // Font size scales with the bar, e.g. round(39 / 3.5) = round(11.14) = 11.
            var fontSize = (int)Math.Round(taskbarHeight / fontSizeDivisor);

            // Sampled again so the text colour matches the taskbar at this moment.
            complementColor = GetTaskbarColorComplement();


            //Label with empty text and default font size

            try
            {
                // The label fills the client area and draws left-aligned, vertically centred text;
                // its size falls back to 1×1 when the client area is empty. If creation throws,
                // label stays null, and later uses check for that.
                label = new Label
                {
                    Text = controlMessage ?? "",
                    Font = new System.Drawing.Font("맑은 고딕", fontSize),
                    ForeColor = complementColor,
                    AutoSize = false,
                    Size = (this.ClientSize.Width == 0 || this.ClientSize.Height == 0) ? new Size(1, 1) : this.ClientSize,
                    Padding = new Padding(0, 0, 0, 0),
                    TextAlign = ContentAlignment.MiddleLeft
                };

                label.UseCompatibleTextRendering = false;


            }
            catch
            {
            }

            var labelYPosition = 0;

            // 레이블의 높이가 폼의 클라이언트 영역 높이보다 작은 경우
            if(label != null)
            {
                if (label.Height < this.ClientSize.Height)
                {
                    // Centres only when the label is shorter than the client area; because it was
                    // sized to the client area, the offset here is 0.
                    labelYPosition = (this.ClientSize.Height - label.Height) / 2;
                }

            }


            //Label initial location
            if (label != null)
            {
                // Placed to the right of the icon so the text starts after it.
                label.Location = new Point(pictureBox.Width, labelYPosition);
            }

            this.Controls.Add(label);


            // 타이머 초기화
            _timer = new System.Windows.Forms.Timer();
            // Fires every 4 seconds; overlapping runs are prevented by semaphoreTimer, not by the
            // timer itself.
            _timer.Interval = 4000;
            _timer.Tick += new EventHandler(Timer_Tick);
            _timer.Start();




            if (label != null)
            {
                // Same handlers as the form, so dragging on the text moves the form too; MouseMove
                // works from offsets within whichever control raised the press.
                label.MouseDown += TaskbarForm_MouseDown;
                label.MouseUp += TaskbarForm_MouseUp;
                label.MouseMove += TaskbarForm_MouseMove;
            }



        }

        /// <summary>
        /// Maps a mode name to an icon from the client's resources; any other name, including
        /// "default", yields null. Callers that pass the result to ResizeImage use only the three
        /// known names.
        /// </summary>
        private static Image GetImage(string type)
        {
            switch (type)
            {
                case "server":
                    {
                        return Client.Resource.port_w;
                    }
                case "windows":
                    {
                        return Client.Resource.port_b;
                    }
                case "internet":
                    {
                        return Client.Resource.INET_LOCK;
                    }
                default:
                    break;
            }

            return null;
        }
        /// <summary>
        /// Redraws the image into a new bitmap of the given size; the caller owns the result, and
        /// Timer_Tick disposes the previous pictureBox.Image before each replacement. SourceCopy
        /// overwrites destination pixels including alpha, and the TileFlipXY wrap mode mirrors the
        /// edges during interpolation so border pixels are not blended with empty space.
        /// </summary>
        public static Image ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            // Keeps the source resolution so the new bitmap reports the same DPI.
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBilinear;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

                using (var wrapMode = new ImageAttributes())
                {
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }


            return destImage;
        }

        /// <summary>
        /// Order matters here: colours first, then the internet-lock part, then the port part, and
        /// last the hide check, which relies on both static flags having been set during this tick.
        /// </summary>
        private async void Timer_Tick(object sender, EventArgs e)
        {
            // Skips the tick while ClientMainForm.PUBLICNAMECHANGING is set or the form is
            // closing.
            if (ClientMainForm.PUBLICNAMECHANGING || isClosing) { return; }

            // label이 null이 아닌지 확인합니다.
            if (label == null)
            {
                return;
            }

            // 세마포어 획득 시도
            bool semaphoreAcquired = await semaphoreTimer.WaitAsync(0); // 비블로킹 대기

            // 세마포어를 얻지 못했으면 메서드 종료
            if (!semaphoreAcquired)
            {
                return;
            }

            try
            {
                try
                {
                    // Refreshes colours each tick so the widget follows changes in the taskbar
                    // colour; uses the same fallback as Load.
                    complementColor = GetTaskbarColorComplement();

                    label.ForeColor = complementColor;

                    this.BackColor = pixelColor;

                    this.TransparencyKey = this.BackColor;
                }
                catch
                {
                    this.BackColor = ColorTranslator.FromHtml("#000002");

                    this.TransparencyKey = this.BackColor;

                }


                // Check if the internet is locked
                if (!ClientMainForm.internetLocked)
                {
                    // Both flags are static and recomputed on each tick; isInternetLocked mirrors
                    // ClientMainForm.internetLocked.
                    isInternetLocked = false;
                }

                if (ClientMainForm.internetLocked)
                {
                    isInternetLocked = true;
                    // Update the UI to display that the internet is locked
                    this.Opacity = 100;
                    // Both branches show the lock icon. The old image is disposed first because
                    // each ResizeImage result is a new bitmap owned by the picture box.
                    if (IsServer())
                    {
                        var sourceImage = GetImage("internet");

                        pictureBox.Image?.Dispose();
                        pictureBox.Image = ResizeImage(sourceImage, pictureBox.Width, pictureBox.Height);
                    }
                    else
                    {
                        var sourceImage = GetImage("internet");

                        pictureBox.Image?.Dispose();
                        pictureBox.Image = ResizeImage(sourceImage, pictureBox.Width, pictureBox.Height);
                    }


                    // A missing key, a missing Port value or an empty string all count as no port,
                    // which selects the class-mode text.
                    using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(@"Software\CloudSchool"))
                    {
                        // "Port" 값이 비어 있는지 확인합니다.
                        object value = subKey?.GetValue("Port");

                        if (subKey == null || value == null || string.IsNullOrEmpty(value.ToString()))
                        {
                            try
                            {
                                // 값이 비어 있으면 현재 태스크바의 위치를 확인합니다.
                                if (!Client.ApplicationSettings.IsUserLoginFormOpened())
                                {
                                    // 현재 태스크바의 위치가 원하는 위치가 아니라면 위치를 조정합니다.
                                    if (this.Location.Y != (Screen.PrimaryScreen.Bounds.Height - taskbarHeight))
                                    {
                                        // The widget is off the bottom row, so the saved X is
                                        // re-read and the taskbar height recomputed before it is
                                        // put back; the defaults are the same as in Load.
                                        try
                                        {
                                            using (RegistryKey subKey1 = Registry.CurrentUser.CreateSubKey(@"Software\bratania"))
                                            {
                                                if (!IsServer())
                                                {
                                                    object possValue = subKey1.GetValue("comLocation");

                                                    xPosition = (possValue == null ? Screen.PrimaryScreen.Bounds.Width - formWidth * 3 : (int)possValue);
                                                }
                                                else
                                                {
                                                    object possValue = subKey1.GetValue("comLocation");

                                                    xPosition = (possValue == null ? Screen.PrimaryScreen.Bounds.Width - formWidth * 3 : (int)possValue);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            xPosition = Screen.PrimaryScreen.Bounds.Width - formWidth * 3;
                                        }


                                        // Recomputed in case the screen or taskbar size changed
                                        // since Load.
                                        taskbarHeight = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height - 1;

                                        this.Location = new Point(xPosition, Screen.PrimaryScreen.Bounds.Height - taskbarHeight);
                                    }

                                    // Lifts the window back to the top of the z-order without
                                    // moving, resizing or focusing it; this runs whether or not
                                    // the window was repositioned.
                                    await SetWindowPosAsync(this.Handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
                                }
                            }
                            catch
                            {
                            }

                            // "A.I. 수업모드" 텍스트를 표시합니다.
                            label.Text = "A.I. 수업모드";
                        }

                        // Runs only when the key exists and Port is empty; when the key is
                        // missing, only the block above sets the text. Here the text goes through
                        // controlMessage, so it is reassigned only when it changes.
                        if (subKey != null)
                        {
                            object value1 = subKey.GetValue("Port");

                            // 값이 비어 있으면 "A.I. 수업모드" 텍스트를 표시합니다.
                            if (string.IsNullOrEmpty(value1?.ToString()))
                            {
                                var labelText = "A.I. 수업모드";

                                if (labelText != controlMessage)
                                {
                                    controlMessage = labelText;

                                    label.Text = controlMessage ?? "";
                                }

                                // Same snap-back and topmost steps as in the block above.
                                try
                                {
                                    // 값이 비어 있으면 현재 태스크바의 위치를 확인합니다.
                                    if (!Client.ApplicationSettings.IsUserLoginFormOpened())
                                    {
                                        // 현재 태스크바의 위치가 원하는 위치가 아니라면 위치를 조정합니다.
                                        if (this.Location.Y != (Screen.PrimaryScreen.Bounds.Height - taskbarHeight))
                                        {
                                            try
                                            {
                                                using (RegistryKey subKey1 = Registry.CurrentUser.CreateSubKey(@"Software\bratania"))
                                                {
                                                    if (!IsServer())
                                                    {
                                                        object possValue = subKey1.GetValue("comLocation");

                                                        xPosition = (possValue == null ? Screen.PrimaryScreen.Bounds.Width - formWidth * 3 : (int)possValue);
                                                    }
                                                    else
                                                    {
                                                        object possValue = subKey1.GetValue("comLocation");

                                                        xPosition = (possValue == null ? Screen.PrimaryScreen.Bounds.Width - formWidth * 3 : (int)possValue);
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                xPosition = Screen.PrimaryScreen.Bounds.Width - formWidth * 3;
                                            }

                                            taskbarHeight = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height - 1;

                                            this.Location = new Point(xPosition, Screen.PrimaryScreen.Bounds.Height - taskbarHeight);
                                        }

                                        await SetWindowPosAsync(this.Handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                }



                // Second pass over the port key, independent of the lock state: a non-empty Port
                // value sets isComportShown and becomes the label text.
                using (RegistryKey subKey = Registry.CurrentUser.OpenSubKey(@"Software\CloudSchool"))
                {
                    if (subKey == null)
                    {
                        isComportShown = false;
                    }

                    if (subKey != null)
                    {
                        object value = subKey.GetValue("Port");

                        if (string.IsNullOrEmpty(value?.ToString()))
                        {
                            isComportShown = false;
                        }

                        // 값이 비어 있지 않으면 COM 포트 번호를 "Label"에 표시합니다.
                        if (!string.IsNullOrEmpty(value?.ToString()))
                        {
                            isComportShown = true;

                            // The port icon replaces the icon only when the internet is not
                            // locked, so the lock icon set earlier stays; IsServer picks which of
                            // the two port icons is used.
                            if (ClientMainForm.internetLocked == false)
                            {
                                if (IsServer())
                                {

                                    var sourceImage = GetImage("server");

                                    pictureBox.Image?.Dispose();
                                    pictureBox.Image = ResizeImage(sourceImage, pictureBox.Width, pictureBox.Height);
                                }
                                else
                                {
                                    var sourceImage = GetImage("windows");

                                    pictureBox.Image?.Dispose();
                                    pictureBox.Image = ResizeImage(sourceImage, pictureBox.Width, pictureBox.Height);
                                }
                            }

                            // The Port value is shown as its ToString(), whatever registry type it
                            // holds.
                            var labelText = value.ToString();

                            this.Opacity = 100;

                            label.Text = labelText;

                            // Same snap-back and topmost steps as in the lock branch.
                            try
                            {
                                if (!Client.ApplicationSettings.IsUserLoginFormOpened())
                                {

                                    // 현재 태스크바의 위치가 원하는 위치가 아니라면 위치를 조정합니다.
                                    if (this.Location.Y != (Screen.PrimaryScreen.Bounds.Height - taskbarHeight))
                                    {
                                        try
                                        {
                                            using (RegistryKey subKey1 = Registry.CurrentUser.CreateSubKey(@"Software\bratania"))
                                            {
                                                if (!IsServer())
                                                {
                                                    object possValue = subKey1.GetValue("comLocation");

                                                    xPosition = (possValue == null ? Screen.PrimaryScreen.Bounds.Width - formWidth * 3 : (int)possValue);
                                                }
                                                else
                                                {
                                                    object possValue = subKey1.GetValue("comLocation");

                                                    xPosition = (possValue == null ? Screen.PrimaryScreen.Bounds.Width - formWidth * 3 : (int)possValue);
                                                }
                                            }
                                        }
                                        catch
                                        {
                                            xPosition = Screen.PrimaryScreen.Bounds.Width - formWidth * 3;
                                        }

                                        taskbarHeight = Screen.PrimaryScreen.Bounds.Height - Screen.PrimaryScreen.WorkingArea.Height - 1;

                                        this.Location = new Point(xPosition, Screen.PrimaryScreen.Bounds.Height - taskbarHeight);

                                    }
                                    await SetWindowPosAsync(this.Handle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_NOACTIVATE);
                                }
                            }
                            catch
                            {
                            }


                        }
                    }
                }


                // Nothing to show: the text is cleared and the form becomes fully transparent, but
                // the window stays open and the timer keeps running, so a later tick can show it
                // again.
                if (!isInternetLocked && !isComportShown)
                {
                    label.Text = "";

                    this.Opacity = 0;
                }
            }
            finally
            {
                // 세마포어 해제
                semaphoreTimer.Release();
            }
        }

        /// <summary>
        /// Drag state: whether a button is held, and the pointer position within the sender at the
        /// moment of the press.
        /// </summary>
        private bool _mouseIsDown = false;
        private Point _lastLocation;

        /// <summary>
        /// Any mouse button starts a drag.
        /// </summary>
        private void TaskbarForm_MouseDown(object sender, MouseEventArgs e)
        {
            _mouseIsDown = true;
            _lastLocation = e.Location;
        }

        /// <summary>
        /// Ends the drag and saves the current X as a DWORD, which Load and the snap-back code read
        /// back. This also runs on a plain click, which re-saves an unchanged X; registry errors
        /// are ignored.
        /// </summary>
        private void TaskbarForm_MouseUp(object sender, MouseEventArgs e)
        {
            _mouseIsDown = false;

            try
            {
                using (RegistryKey subKey = Registry.CurrentUser.CreateSubKey(@"Software\bratania"))
                {
                    subKey.SetValue("comlocation", this.Location.X, RegistryValueKind.DWord);
                }
            }
            catch { }
        }

        /// <summary>
        /// Moves the form by the pointer's horizontal offset from where it was pressed, leaving Y
        /// fixed so the widget stays on the taskbar row. Example: pressed at x = 10, pointer now at
        /// x = 25, so the form moves 15 pixels right and the pointer is again 10 pixels from the
        /// form's left edge.
        /// </summary>
        private void TaskbarForm_MouseMove(object sender, MouseEventArgs e)
        {
            if (_mouseIsDown)
            {
                this.Location = new Point(
                    (this.Location.X - _lastLocation.X) + e.X, this.Location.Y);

                // Paints pending invalid areas at once so the form redraws while it is being
                // dragged.
                this.Update();
            }
        }

        /// <summary>
        /// Read by WinForms when the window handle is created, so the extra extended style applies
        /// from the moment of creation.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.ExStyle |= 0x80; // 창이 작업 표시줄 목록에 표시되지 않도록 설정
                return cp;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Affects text drawn through this form's Graphics in its paint handlers; the label
            // paints with its own Graphics.
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            base.OnPaint(e);
        }

        /// <summary>
        /// Treats Windows as a server edition when the ProductName under the machine's
        /// CurrentVersion key contains "Server" (case-sensitive); returns false if the key cannot
        /// be opened. Used to choose between the two port icons.
        /// </summary>
        public static bool IsServer()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            {
                if (key != null)
                {
                    string productName = (string)key.GetValue("ProductName");
                    return productName.Contains("Server");
                }
            }
            return false;
        }

        /// <summary>
        /// Copies the single bottom-left pixel of the primary screen, which lies on a bottom
        /// taskbar, stores it in pixelColor and returns its RGB inverse with full alpha. Example: a
        /// taskbar pixel of (32, 32, 32) gives (223, 223, 223), light text on a dark bar. If the
        /// copy fails, the bitmap keeps its initial contents and those are used instead.
        /// </summary>
        private Color GetTaskbarColorComplement()
        {
            Rectangle taskbarRect = new Rectangle(0, Screen.PrimaryScreen.Bounds.Height - 1, 1, 1);
            using (Bitmap bmp = new Bitmap(taskbarRect.Width, taskbarRect.Height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    try
                    {
                        g.CopyFromScreen(taskbarRect.Location, Point.Empty, taskbarRect.Size);
                    }
                    catch { }
                }

                pixelColor = bmp.GetPixel(0, 0);

                int red = pixelColor.R;
                int green = pixelColor.G;
                int blue = pixelColor.B;

                int complementRed = 255 - red;
                int complementGreen = 255 - green;
                int complementBlue = 255 - blue;

                return Color.FromArgb(complementRed, complementGreen, complementBlue);
            }
        }

        /// <summary>
        /// Sets the closing flag first so any later tick returns at once, then stops and disposes
        /// the timer.
        /// </summary>
        private void TaskbarForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            isClosing = true;

            // 타이머 중지 및 정리
            if (_timer != null)
            {
                _timer.Stop();
                _timer.Dispose();
            }
        }

        /// <summary>
        /// The insert-after value -1 places the window above all non-topmost windows.
        /// </summary>
        private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);



        /// <summary>
        /// Disposes components only when it has been assigned; the code here leaves it null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Static, so they are shared by every TaskbarForm; Timer_Tick sets both before its final
        /// check decides whether to hide the widget.
        /// </summary>
        static bool isInternetLocked = false;

        static bool isComportShown = false;

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Minimal setup: a zero client size until Load sizes the form, and the FormClosing hook
        /// that stops the timer.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // TaskbarForm
            //

            this.ClientSize = new System.Drawing.Size(0, 0);
            this.DoubleBuffered = true;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "TaskbarForm";
            this.Text = "TaskbarForm";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TaskbarForm_FormClosing);
            this.ResumeLayout(false);
        }
    }
}

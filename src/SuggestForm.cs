/*
 * Runs the feedback dialog. It localizes its designer texts, and on send it zips the log folder's
 * files beside the add-in. It then uploads the zip with the message through the SDK, deletes the
 * zip, and reports the result on the UI thread before closing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace QuataVik
{
    public partial class SuggestForm : Form
    {
        public SuggestForm()
        {
            InitializeComponent();
            RefreshLanguage();
        }

        private void RefreshLanguage()
        {
            // The designer stores resource keys as the control texts, and each key is replaced
            // here by its localized string.
            label1.Text = Globals.ThisAddIn.GetResourceString(label1.Text);
            // 发送按钮
            buttonSend.Text = Globals.ThisAddIn.GetResourceString(buttonSend.Text);
            // 窗体标题
            this.Text = Globals.ThisAddIn.GetResourceString(this.Text);
            textBoxContact.WaterMarkText = Globals.ThisAddIn.GetResourceString("Suggestion_Contact_Tip");
        }

        private void buttonSend_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(textBoxContent.Text))
            {
                MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_ContentNotEmpty"));
                return;
            }
            // When the user is not logged in, the click does nothing and shows no message.
            if (Globals.ThisAddIn.GlobalData.Logined)
            {
                // Disabled to block a second send. It is not re-enabled, because the form closes
                // once the upload answers.
                this.buttonSend.Enabled = false;
                // 拼装内容
                string content = textBoxContent.Text;
                // Text equal to the watermark is the placeholder, not user input, so it is left
                // out.
                if (!string.IsNullOrEmpty(textBoxContact.Text) && StringUtil.StringCompare(textBoxContact.Text, textBoxContact.WaterMarkText) != 0)
                {
                    content += "\n";
                    content += "Mobile: ";
                    content += textBoxContact.Text;
                }

                // 压缩文件
                var zipPath = ThisAddIn.GetClickOnceDirectory() + "\\" + DateTime.Now.ToString().Replace('/', '_').Replace(':', '_') + ".zip";
                var FolderName = ThisAddIn.GetClickOnceDirectory() + "\\log";
                System.IO.DirectoryInfo TheFolder = new System.IO.DirectoryInfo(FolderName);
                foreach (System.IO.FileInfo NextFile in TheFolder.GetFiles())
                {
                    // Each log file reopens the package. With no files, no zip is written.
                    AddFileToZip(zipPath, NextFile.FullName);
                }

                // 开始上传文件
                WeakReference weakThis = new WeakReference(this);
                // The form is fetched through the weak reference each time it is needed inside the
                // callback.
                Globals.ThisAddIn.SDKAdapter.UploadFeedback(Globals.ThisAddIn.GlobalData.UserName, zipPath, content, (FeedbackAnswer answer) => {
                    // 上传结束，把压缩文件删除
                    System.IO.File.Delete(zipPath);
                    SuggestForm form = weakThis.Target as SuggestForm;
                    if (OutlookUtil.FormDisposed(form)) {
                        return;
                    }

                    Action showAction = () =>
                    {
                        form = weakThis.Target as SuggestForm;
                        if (form == null)
                        {
                            return;
                        }
                        // Success needs both no error and the upload flag set. Anything else
                        // reports failure.
                        if (answer.error == null && answer.upload)
                        {
                            MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_SendSucess"));
                        }
                        else
                        {
                            MessageBox.Show(Globals.ThisAddIn.GetResourceString("Message_SendFailure"));
                        }
                        this.Close();
                    };
                    // The answer may arrive off the UI thread, so showing the message and closing
                    // are marshalled to the form with BeginInvoke.
                    form.BeginInvoke(showAction);
                });
            }
        }

        private static void AddFileToZip(string zipFilename, string fileToAdd, System.IO.Packaging.CompressionOption compression = System.IO.Packaging.CompressionOption.Normal)
        {
            // OpenOrCreate reopens the same zip on every call, so parts build up across files.
            using (System.IO.Packaging.Package zip = System.IO.Packaging.Package.Open(zipFilename, System.IO.FileMode.OpenOrCreate))
            {
              string destFilename = ".\\" + System.IO.Path.GetFileName(fileToAdd);
              Uri uri = System.IO.Packaging.PackUriHelper.CreatePartUri(new Uri(destFilename, UriKind.Relative));
              // CreatePart throws on an existing part URI, so a part with the same name is removed
              // first and the later file wins.
              if (zip.PartExists(uri))
              {
                  zip.DeletePart(uri);
              }

              System.IO.Packaging.PackagePart part = zip.CreatePart(uri, "", compression);
              // FileShare.ReadWrite allows reading log files that are still open for writing.
              using (System.IO.FileStream fileStream = new System.IO.FileStream(fileToAdd, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
              {
                  using (System.IO.Stream dest = part.GetStream())
                  {
                      fileStream.CopyTo(dest);
                  }
              }
            }
        }
    }
}

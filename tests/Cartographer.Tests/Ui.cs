using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cartographer.Tests
{
    /// <summary>Drives the editor's forms as a user would, answering each window that opens.</summary>
    internal static class Ui
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            try { return type.GetMethod(method, Any, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target is Type ? null : target, args); }
            catch (TargetInvocationException e) { throw e.InnerException; }
        }

        public static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, Any).GetValue(target);

        /// <summary>Runs the action; each window that opens meanwhile goes, in turn, to the next answer,
        /// which must close it. Returns the windows answered.</summary>
        public static List<Form> Answering(Action action, params Action<Form>[] answers)
        {
            var before = Application.OpenForms.Cast<Form>().ToList();
            var seen = new List<Form>();
            Exception failure = null;
            using (var timer = new Timer { Interval = 50 })
            {
                var clock = System.Diagnostics.Stopwatch.StartNew();
                timer.Tick += (s, e) =>
                {
                    // A window left open past ten seconds is closed, so a failing step cannot hang the run.
                    if (clock.Elapsed.TotalSeconds > 10)
                        foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !before.Contains(f)).ToList())
                            form.BeginInvoke(new Action(form.Close));
                    foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Visible && !before.Contains(f) && !seen.Contains(f)).ToList())
                    {
                        seen.Add(form);
                        if (seen.Count > answers.Length) { form.BeginInvoke(new Action(form.Close)); continue; }
                        Action<Form> answer = answers[seen.Count - 1];
                        // A failed assertion in an answer closes its window and fails the test.
                        form.BeginInvoke(new Action(() => { try { answer(form); } catch (Exception error) { failure = failure ?? error; form.Close(); } }));
                    }
                };
                timer.Start();
                action();
            }
            if (failure != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            Assert.True(seen.Count == answers.Length, $"{seen.Count} windows opened, {answers.Length} expected");
            return seen;
        }

        public static string MessageText(Form box) => Get<string>(box, "msgbox_text");

        public static Action<Form> Reply(DialogResult result, List<string> shown) => box => { shown.Add(MessageText(box)); box.DialogResult = result; };

        /// <summary>Answers the save dialog with the given file.</summary>
        public static Action<Form> SaveAs(string path) => dialog =>
        {
            dialog.Controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
            dialog.Controls.OfType<Button>().First(b => b.Text == "Save").PerformClick();
        };
    }

    /// <summary>Puts a MapKeys.ctg beside the running executable and loads it, as the editor's start does.</summary>
    public abstract class WithCatalogue : IDisposable
    {
        private static readonly string ShippedFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MapKeys.ctg");
        protected static readonly string Shipped = File.ReadAllText(ShippedFile);
        protected static readonly string KeyFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "MapKeys.ctg");

        protected WithCatalogue() { Load(Shipped); }

        protected static void Load(string xml)
        {
            File.WriteAllText(KeyFile, xml);
            MapKeys.Maps.Clear();
            MapKeys.LoadData();
        }

        public void Dispose()
        {
            if (KeyFile == ShippedFile) File.WriteAllText(KeyFile, Shipped);
            else File.Delete(KeyFile);
            MapKeys.Maps.Clear();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
        }
    }
}

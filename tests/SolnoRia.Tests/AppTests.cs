using System;
using System.IO;
using System.Linq;
using System.Threading;
using SolnoRia.Models;
using SolnoRia.Views;
using Xamarin.Forms;
using Xunit;

// Xamarin.Forms keeps static state (Application.Current, MessagingCenter, DependencyService): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SolnoRia.Tests
{
    /// <summary>
    /// Each test starts the real App on the device stand-in, against the portal stand-in on a free loopback port.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// Port 1 on loopback, where the tests expect no server, so every request to this portal
        /// fails to connect.
        /// </summary>
        const string Down = "http://127.0.0.1:1";
        static readonly string portal = StartPortal();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets an empty store, while two
        /// Phones within one test share it.
        /// </summary>
        readonly string store = Directory.CreateTempSubdirectory().FullName;

        static string StartPortal(string data = null)
        {
            // Port 0 lets the system pick a free port, and app.Urls reports the address actually
            // bound once StartAsync has finished.
            var args = new[] { "--urls", "http://127.0.0.1:0" };
            if (data != null)
            {
                // Portal reads the data file from the data configuration key, which the
                // command-line pair --data FILE sets.
                var file = Path.GetTempFileName();
                File.WriteAllText(file, data);
                args = args.Concat(new[] { "--data", file }).ToArray();
            }
            var app = Portal.Build(args);
            app.StartAsync().Wait();
            return app.Urls.First();
        }

        Phone Start(string url, params string[] options)
        {
            // A new process: the app's statics as they start.
            App.SucessoAutenticacao = false;
            App.ultimoUsuario = "";
            App.credenciais = null;
            // Options from the test come first, so the --portal and --store added here overwrite
            // any the test passes, because the later pair wins in Phone's option parsing.
            var phone = new Phone(options.Concat(new[] { "--portal", url, "--store", store }).ToArray()) { Out = TextWriter.Null };
            // Start waits until the App is built and its first page has appeared, so Page is
            // already set when this returns.
            phone.Start();
            return phone;
        }

        static void Login(Phone phone, string user)
        {
            phone.Do("type entryUsuario " + user);
            phone.Do("type entrySenha segredo");
            // Do returns once the tap has run on the main thread, but the portal request it starts
            // finishes later, so callers wait for its outcome.
            phone.Do("tap botaoLogin");
        }

        Phone Home(params string[] options)
        {
            var phone = Start(portal, options);
            Login(phone, "ana");
            // This relies on ana being a user in the default portal data; otherwise the portal
            // answers 401 and Home never appears.
            Assert.True(phone.WaitFor(() => phone.Page is Home));
            return phone;
        }

        static string Alert(Phone phone)
        {
            Assert.True(phone.WaitFor(() => phone.Alerts.Count > 0));
            return phone.Alerts[0].Message;
        }

        [Fact]
        public void StartAsksTheNativeSideAndShowsLoginWithNoUserYet()
        {
            using var phone = Start(portal);
            // Exactly these two events, in this order, have arrived by the time Start returns,
            // because Start waits for the App's construction and the first page's appearing.
            Assert.Equal(new[] { "GET_OBJECTEX|APP_OBJ", "LIMPAR_CACHE|APP_OBJ" }, phone.Native);
            Assert.IsType<Login>(phone.Page);
            Assert.Equal("", phone.Page.FindByName<Entry>("entryUsuario").Text);
        }

        [Fact]
        public void UnreachablePortalOffersTheVpnOnlyOffTheBcNetwork()
        {
            // With --capsule but not --bc, the Phone answers the app object with statusCapsule 1
            // and conectadoBC false.
            using (var phone = Start(Down, "--capsule"))
            {
                Assert.Equal("Deseja conectar ao GALDALIA através da rede VPN?", Alert(phone));
                phone.Do("yes");
                Assert.Contains("APP_ABRIR|CAPSULE", phone.Native);
            }
            // With --bc as well, the VPN is not offered, and the failed login shows the connection
            // message instead.
            using (var phone = Start(Down, "--capsule", "--bc"))
            {
                Login(phone, "ana");
                Assert.Equal("Não foi possível conectar. Verifique sua conexão à rede do GALDALIA.", Alert(phone));
                // This gives a duplicate alert for the same failure time to show up before the
                // test checks that there is only one.
                Thread.Sleep(300);
                Assert.Single(phone.Alerts);
            }
        }

        [Fact]
        public void UntrustedCertificateIsOfferedUntilAccepted()
        {
            using var phone = Start(Down, "--untrusted", "--capsule");
            Assert.StartsWith("Para o uso do Mobi é necessário instalar o certificado", Alert(phone));
            // Refusing brings the same offer back; only yes leads to the install event with the
            // certificate's address.
            phone.Do("no");
            Assert.StartsWith("Para o uso do Mobi é necessário instalar o certificado", Alert(phone));
            phone.Do("yes");
            Assert.True(phone.WaitFor(() => phone.Native.Contains("CERT_BCNET_INSTALAR|https://certs.example/htms/certificados/ac.crt")));
        }

        [Fact]
        public void LoginRefusesAnEmptyPasswordAndUnknownUsers()
        {
            using var phone = Start(portal);
            // Only the user is typed, so the password entry stays empty.
            phone.Do("type entryUsuario ana");
            phone.Do("tap botaoLogin");
            Assert.Equal("Preencha o usuário e a senha", Alert(phone));
            phone.Do("no");
            // zeca is not in the default portal data, so the portal answers 401.
            Login(phone, "zeca");
            Assert.Equal("Não foi possível conectar. Usuário ou senha inválido", Alert(phone));
            Assert.IsType<Login>(phone.Page);
            Assert.True(phone.Page.FindByName<Button>("botaoLogin").IsVisible);
        }

        [Fact]
        public void LoginOpensHomeAndTheUserIsFilledInAfterARestart()
        {
            using (var phone = Start(portal))
            {
                // Typed with a capital letter, but the second start shows it in lower case. Start
                // resets ultimoUsuario, so the value must come from properties.json in the shared
                // store.
                Login(phone, "Bruno");
                Assert.True(phone.WaitFor(() => phone.Page is Home));
            }
            using (var phone = Start(portal))
                Assert.Equal("bruno", phone.Page.FindByName<Entry>("entryUsuario").Text);
        }

        [Fact]
        public void NewerAndroidVersionAsksForTheUpdateAndStaysOnLogin()
        {
            // Android version 1.0.1 with its own installer. The Phone reports Android, so the
            // installer link expected below is the apk one.
            var newer = StartPortal(@"{""users"": [""ana""], ""info"": {""app"": {
                ""android"": {""versao"": ""1.0.1"", ""instalador"": ""https://loja/mobi.apk""},
                ""ios"": {""versao"": ""1.0"", ""instalador"": ""https://loja/mobi.ipa""}}}}");
            using var phone = Start(newer);
            Login(phone, "ana");
            Assert.Equal("Nova versão do Mobi disponível. Atualize o aplicativo.", Alert(phone));
            phone.Do("no");
            // Even after no, the update event with the Android installer is expected.
            Assert.True(phone.WaitFor(() => phone.Native.Contains("SOLNORIA_ATUALIZAR|https://loja/mobi.apk")));
            Assert.IsType<Login>(phone.Page);
        }

        [Fact]
        public void AppInfoWithoutTheIosTokenThrows()
        {
            Assert.ThrowsAny<Exception>(() => new AppInfo(@"{""app"": {""android"": {""versao"": ""1.0"", ""instalador"": ""a""}}}"));
        }

        [Fact]
        public void HomeLoadsThePortalAndAsksForTheAppObject()
        {
            using var phone = Home();
            // Url is the last entry of the web view's history as the Phone records it.
            Assert.Equal(portal + "/portal/#!/home", phone.Url);
            Assert.Contains("GET_OBJECT|APP_OBJ", phone.Native);
        }

        [Fact]
        public void AppObjectIsSetInThePageScope()
        {
            using var phone = Home("--capsule");
            // --capsule makes the serialized app object start with statusCapsule 1.
            Assert.True(phone.WaitFor(() => phone.Js.Any(js => js.Contains("scope.APP_OBJ = {\"statusCapsule\":1,"))));
            // Home appears again on each resume: still one script for each app object.
            phone.Do("resume");
            phone.Do("resume");
            Thread.Sleep(300);
            // Each GET_OBJECT is answered with one app object, and each answer should give exactly
            // one script. Equal counts after two resumes show that the page's subscriptions are
            // not added again each time it appears.
            Assert.Equal(phone.Native.Count(e => e == "GET_OBJECT|APP_OBJ"), phone.Js.Count);
        }

        [Fact]
        public void PageMessagesOpenUrlsSwitchTheIconOrGoNative()
        {
            using var phone = Home();
            var voltar = phone.Page.FindByName<Image>("_imageVoltar");
            phone.Do("web WEBAPP_ABRIR|https://apps.example/agenda");
            Assert.True(phone.WaitFor(() => phone.Url == "https://apps.example/agenda"));
            phone.Do("web PAGINA_HOME|false");
            // PAGINA_HOME with false shows the back icon, and with true the exit icon.
            Assert.True(phone.WaitFor(() => ((FileImageSource)voltar.Source).File == "back.png"));
            phone.Do("web PAGINA_HOME|true");
            Assert.True(phone.WaitFor(() => ((FileImageSource)voltar.Source).File == "exit.png"));
            phone.Do("web AGENDA_ABRIR|42");
            // A message the page does not handle itself reaches the native side unchanged.
            Assert.Contains("AGENDA_ABRIR|42", phone.Native);
        }

        [Fact]
        public void BackGoesThroughTheHistoryThenOffersToLeave()
        {
            using var phone = Home();
            var home = phone.Url;
            phone.Do("web WEBAPP_ABRIR|https://apps.example/agenda");
            // The Phone's back removes the last history entry only while more than one remains, so
            // the agenda page is dropped and home is left.
            phone.Do("tap _imageVoltar");
            Assert.True(phone.WaitFor(() => phone.Url == home));
            Assert.Empty(phone.Alerts);
            // With home as the only history entry, going back offers to close the app instead.
            phone.Do("back");
            Assert.Equal("Deseja encerrar o Mobi?", Alert(phone));
            phone.Do("yes");
            Assert.True(phone.WaitFor(() => phone.Native.Contains("MOBI_SAIR|OK")));
        }

        [Fact]
        public void HomeIconLoadsHomeAndResumeAsksForTheAppObject()
        {
            using var phone = Home();
            phone.Do("web WEBAPP_ABRIR|https://apps.example/agenda");
            phone.Do("tap _imageHome");
            Assert.True(phone.WaitFor(() => phone.Url == portal + "/portal/#!/home"));
            // The count so far includes the requests made on login and when the home icon was
            // tapped; the resume must add exactly two.
            var asked = phone.Native.Count(e => e == "GET_OBJECT|APP_OBJ");
            phone.Do("resume");
            // App.OnResume asks, and so does Home appearing again.
            Assert.True(phone.WaitFor(() => phone.Native.Count(e => e == "GET_OBJECT|APP_OBJ") == asked + 2));
        }
    }
}

/*
 * Shows the launcher site's login page in a WebView2 and closes with a true dialog result once the
 * browser holds a "sessionid" cookie for that site. On load it creates a WebView2 environment with
 * images disabled and subscribes to NavigationCompleted. After each successful navigation the
 * handler restyles the page, restyles it again 500 ms later, and rebuilds the page around the
 * captcha if the captcha is hidden. It then checks the cookie. The window must be opened with
 * ShowDialog, because the cookie check sets DialogResult.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using SettingsLauncher;
using BrasaRio.Helpers;

namespace BrasaRio
{
    public partial class AuthWindow : Window
    {
        public string CaptchaToken { get; private set; }

        /// <summary>
        /// The window is fixed at 350 by 500 and centred on screen; all WebView2 setup waits for
        /// the Loaded event.
        /// </summary>
        public AuthWindow()
        {
            InitializeComponent();
            Width = 350;
            Height = 500;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Loaded += AuthWindow_Loaded;
        }

        /// <summary>
        /// The try covers only the environment creation, the initialization, the handler
        /// subscription and the first navigation. The NavigationCompleted handler runs later,
        /// outside this try.
        /// </summary>
        private async void AuthWindow_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Инициализация WebView2 (минимальные настройки)
                var env = await CoreWebView2Environment.CreateAsync(
                    null,
                    null,
                    new Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions("--disable-images"));

                // CoreWebView2 stays null until this await completes, so the Settings changes and
                // the event subscription must come after it.
                await webView.EnsureCoreWebView2Async(env);

                // Отключаем лишние настройки
                webView.CoreWebView2.Settings.IsStatusBarEnabled = false;
                webView.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;

                // Функция для фиксации layout
                string fixLayoutScript = @"(() => {
            // Удаляем навигационные элементы
            document.querySelector('nav.navbar')?.remove();
            document.querySelector('div.subnavbar')?.remove();

            // Фиксируем стили для формы
            const form = document.querySelector('form[action=""/auth/""]');
            if (form) {
                form.style.margin = '0 auto';
                form.style.padding = '20px';
                form.style.width = '100%';
                form.style.maxWidth = '400px';
                form.style.boxSizing = 'border-box';
            }

            // Центрируем reCAPTCHA
            const recaptchaDiv = document.querySelector('div[style*=""padding-left: 20px""]');
            if (recaptchaDiv) {
                recaptchaDiv.style.padding = '0';
                recaptchaDiv.style.margin = '0 auto';
                recaptchaDiv.style.display = 'flex';
                recaptchaDiv.style.justifyContent = 'center';
                recaptchaDiv.style.width = '100%';
            }

            // Центрируем кнопку входа
            const loginActions = document.querySelector('.login-actions');
            if (loginActions) {
                loginActions.style.margin = '20px auto 0';
                loginActions.style.textAlign = 'center';
                loginActions.style.width = '100%';
            }

            // Фикс для iframe reCAPTCHA
            const recaptchaIframe = document.querySelector('.g-recaptcha iframe');
            if (recaptchaIframe) {
                recaptchaIframe.style.margin = '0 auto';
                recaptchaIframe.style.display = 'block';
            }
        })();";

                // Применяем скрипт после каждого перехода
                webView.CoreWebView2.NavigationCompleted += async (s, args) =>
                {
                    // A failed navigation skips the scripts and the cookie check entirely, so the
                    // window stays open.
                    if (args.IsSuccess)
                    {
                        // The layout script is a self-invoking function, so it can be prefixed to
                        // further statements and sent in one ExecuteScriptAsync call.
                        await webView.ExecuteScriptAsync(@"
                    " + fixLayoutScript + @"
                    if (!document.getElementById('username').value) document.getElementById('username').value = '12321';
                    if (!document.getElementById('password').value) document.getElementById('password').value = '123213';
                ");

                        // Повторное применение через 500 мс (для динамических элементов)
                        await Task.Delay(500);
                        // The layout script only removes elements through optional chaining and
                        // sets styles, so a second pass on the same page has the same effect as
                        // the first.
                        await webView.ExecuteScriptAsync(fixLayoutScript);

                        // The captcha check may replace the whole page body, so it runs before the
                        // cookie check. The cookie check runs last and may close the window.
                        // Because this runs after every successful navigation, the page that loads
                        // after the form is submitted also reaches the cookie check.
                        await EnsureCaptchaVisible();
                        await CheckCookies();
                    }
                };

                // Загружаем только минимально необходимую страницу
                webView.Source = new Uri("https://classic.launcher-site.example/auth/?next=/");
            }
            catch (Exception ex)
            {
                // Setup errors are only reported here; the window stays open with whatever the
                // WebView shows.
                MessageBox.Show("Ошибка: " + ex.Message);
            }
        }

        private async Task FillLoginForm(string username, string password)
        {
            await webView.ExecuteScriptAsync($@"
        try {{
            document.getElementById('username').value = {JsonSerializer.Serialize(username)};
            document.getElementById('password').value = {JsonSerializer.Serialize(password)};
        }} catch {{}} // Игнорируем ошибки если поля не найдены
    ");
        }

        /// <summary>
        /// Moves clones of the form's CSRF input, captcha block, login button and next input into a
        /// new fixed, centred flex container, then replaces the whole body with that container. It
        /// runs the rebuild and a readiness check up to three times and stops as soon as both the
        /// captcha and the button are found.
        /// </summary>
        private async Task ApplyMinimalViewStyles()
        {
            // Извлекаем только нужные блоки и перестраиваем структуру
            string script = @"(() => {
        // Сохраняем только нужные элементы
        const form = document.querySelector('form[action=\""/auth/\""]');
        if (!form) return;

        // Создаем чистый контейнер
        const container = document.createElement('div');
        container.style.position = 'fixed';
        container.style.top = '50%';
        container.style.left = '50%';
        container.style.transform = 'translate(-50%, -50%)';
        container.style.display = 'flex';
        container.style.flexDirection = 'column';
        container.style.alignItems = 'center';
        container.style.gap = '20px';

        // Копируем нужные элементы
        const captcha = form.querySelector('.g-recaptcha');
        const button = form.querySelector('.login-action');
        const csrf = form.querySelector('input[name=\""csrfmiddlewaretoken\""]');
        const next = form.querySelector('input[name=\""next\""]');

        if (csrf) container.appendChild(csrf.cloneNode(true));
        if (captcha) container.appendChild(captcha.cloneNode(true));
        if (button) container.appendChild(button.cloneNode(true));
        if (next) container.appendChild(next.cloneNode(true));

        // Очищаем страницу
        document.body.innerHTML = '';
        document.body.style.background = 'white';
        document.body.style.margin = '0';
        document.body.style.padding = '0';
        document.body.appendChild(container);

        // Принудительно активируем reCAPTCHA
        const iframe = document.querySelector('.g-recaptcha iframe');
        if (iframe) {
            iframe.style.visibility = 'visible';
            iframe.style.display = 'block';
            iframe.style.width = '304px';
            iframe.style.height = '78px';
        }

        // Стили для кнопки
        const loginBtn = document.querySelector('.login-action');
        if (loginBtn) {
            loginBtn.style.display = 'inline-block';
            loginBtn.style.padding = '10px 20px';
            loginBtn.style.marginTop = '20px';
        }
    })()";

            // Выполняем до трёх раз
            for (int i = 0; i < 3; i++)
            {
                await webView.ExecuteScriptAsync(script);

                // Проверяем, успешно ли применились стили
                var isReady = await webView.ExecuteScriptAsync(@"(() => {
            const hasCaptcha = document.querySelector('.g-recaptcha') !== null;
            const hasButton = document.querySelector('.login-action') !== null;
            return hasCaptcha && hasButton;
        })()");

                // ExecuteScriptAsync returns the script result as JSON text, so a JavaScript true
                // arrives as the string "true".
                if (isReady == "true") break;
            }
        }

        private async Task CheckCookies()
        {
            // Only the presence of a cookie named "sessionid" is checked; its value and expiry are
            // not read.
            var cookies = await webView.CoreWebView2.CookieManager.GetCookiesAsync("https://classic.launcher-site.example");
            var authCookie = cookies.FirstOrDefault(c => c.Name == "sessionid");

            if (authCookie != null)
            {
                // WPF allows setting DialogResult only on a window opened with ShowDialog; setting
                // it here also ends the modal loop.
                DialogResult = true;
                Close();
            }
        }

        private async Task EnsureCaptchaVisible()
        {
            // offsetParent is null when the element or an ancestor has display:none. A missing
            // captcha also returns false, so both cases lead to the rebuild.
            string script = @"(() => {
        const recaptcha = document.querySelector('.g-recaptcha');
        if (recaptcha) {
            return recaptcha.offsetParent !== null;
        }
        return false;
    })()";

            var isVisible = await webView.ExecuteScriptAsync(script);
            // Only the exact JSON result "false" triggers the rebuild; any other result leaves the
            // page as it is.
            if (isVisible == "false")
            {
                // Если капча не видна, принудительно активируем её
                await ApplyMinimalViewStyles();
            }
        }
    }
}

// Globals the pages call through JS interop: script loading, the marketing form glue and the trial cookies.
(function () {
    const marketoBaseUrl = "//info.assessment-maker.example";
    const marketoMunchkinId = "000-AAA-000";
    let marketoForm = null;

    // Resolves once the script has loaded, rejects when it fails to load.
    window.loadScript = function (url) {
        return new Promise(function (resolve, reject) {
            const script = document.createElement("script");
            script.src = url;
            script.onload = () => resolve();
            script.onerror = () => reject(new Error("Could not load " + url));
            document.head.appendChild(script);
        });
    };

    // The form's success calls back into the page, which then moves on to the questionnaire.
    window.loadMarketoForm = function (formId, dotnetRef) {
        MktoForms2.loadForm(marketoBaseUrl, marketoMunchkinId, formId, function (form) {
            marketoForm = form;
            form.onSuccess(function () {
                dotnetRef.invokeMethodAsync("NavigateAfterMarketoFormSubmission");
                return false;
            });
        });
    };

    window.syncInputWithMarketoForm = function (value, inputId) {
        marketoForm.vals({ [inputId]: value });
    };

    window.syncCheckboxWithMarketoForm = function (inputId) {
        marketoForm.vals({ [inputId]: marketoForm.vals()[inputId] === "yes" ? "no" : "yes" });
    };

    window.submitMarketoForm = function (formId) {
        MktoForms2.getForm(formId).submit();
    };

    window.rsCookies = {
        get: function (name) {
            const cookie = document.cookie.split("; ").find(c => c.startsWith(name + "="));
            return cookie ? decodeURIComponent(cookie.substring(name.length + 1)) : null;
        },
        set: function (name, value) {
            document.cookie = name + "=" + encodeURIComponent(value ?? "") + "; path=/; SameSite=Lax";
        },
        remove: function (name) {
            document.cookie = name + "=; path=/; max-age=0";
        }
    };
})();

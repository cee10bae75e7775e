// The recorder page's camera and microphone: records with RecordRTC, shows the live stream and
// then the take in the page's video element, uploads it, and reports each stage back to the page.
let stream = null;
let recordRtc = null;
let recording = null;

async function hasCamera() {
    const devices = await navigator.mediaDevices.enumerateDevices();
    return devices.some(d => d.kind === "videoinput");
}

export const recorder = {
    loadScript: function (url) {
        return window.loadScript(url);
    },

    isSafariOnly: function () {
        const ua = navigator.userAgent;
        return /Safari/.test(ua) && !/Chrome|Chromium|CriOS|FxiOS|Edg|Android/.test(ua);
    },

    // Without a camera the answer is recorded as sound alone.
    isAudioOnly: async function () {
        return !(await hasCamera());
    },

    startRecord: async function (video, dotnetRef) {
        try {
            dotnetRef.invokeMethodAsync("HandleCameraLoading");
            const audioOnly = await recorder.isAudioOnly();
            stream = await navigator.mediaDevices.getUserMedia({ audio: true, video: !audioOnly });
            video.muted = true;
            video.srcObject = stream;
            await dotnetRef.invokeMethodAsync("HandleCameraLoadingComplete");
            // The page promises a 3-second countdown before the recording starts.
            await new Promise(resolve => setTimeout(resolve, 3000));
            recordRtc = new RecordRTC(stream, { type: audioOnly ? "audio" : "video" });
            recordRtc.startRecording();
            await dotnetRef.invokeMethodAsync("HandleRecordingStarted");
        } catch (error) {
            await dotnetRef.invokeMethodAsync("HandleRecordingError", String(error && error.message || error));
        }
    },

    stopRecord: function (video, dotnetRef) {
        return new Promise(resolve => recordRtc.stopRecording(async () => {
            recording = recordRtc.getBlob();
            stream.getTracks().forEach(track => track.stop());
            video.srcObject = null;
            video.muted = false;
            video.src = URL.createObjectURL(recording);
            await dotnetRef.invokeMethodAsync("HandleRecordingStopped");
            resolve();
        }));
    },

    resetVideoSrc: function (video) {
        if (video.src) {
            URL.revokeObjectURL(video.src);
        }
        video.removeAttribute("src");
        video.load();
        recording = null;
    },

    postVideoRecording: async function (dotnetRef, userGuid, userProfileGuid) {
        const form = new FormData();
        form.append("recording", recording, "answer.webm");
        form.append("userGuid", userGuid);
        form.append("userProfileGuid", userProfileGuid);
        const response = await fetch("api/questionnaire/videoRecording", { method: "POST", body: form });
        if (response.ok) {
            await dotnetRef.invokeMethodAsync("HandlePostVideoRecordingSuccess");
        } else {
            await dotnetRef.invokeMethodAsync("HandleRecordingError", "Upload failed with status " + response.status);
        }
    }
};

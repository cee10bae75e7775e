export const shareResults = {
    // Answers whether the text reached the clipboard.
    copyToClipboard: async function (text) {
        try {
            await navigator.clipboard.writeText(text);
            return true;
        } catch {
            return false;
        }
    }
};
